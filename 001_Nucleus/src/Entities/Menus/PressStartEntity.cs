/*
 * Shows the press-start sprite, plus a copy of it with a separate mask material: Draw submits the
 * normal sprite and DrawMask submits the mask copy. The constructor turns on shadow casting and is
 * the one place this entity is added to the entity render layer.
 */
using PelraFen;
using PelraFen.Effects;
using PelraFen.Entities;
using Microsoft.Xna.Framework;

namespace Nucleus.Entities.Menus
{
    public class PressStartEntity : Entity<PressStartEntity>
    {
        private readonly Sprite _mask;

        public PressStartEntity()
        {
            Sprite = Engine.Instance.LoadContent<Sprite>("sprites/menus/pressStart");
            _mask = Sprite.Clone();
            _mask.Material = Engine.Instance.LoadContent<Material>("materials/menu/pressStartMask");

            CastsShadows = true;
            GameState.Instance.RenderLayers.EntityLayer.Add(this);
        }

        public override void Draw()
        {
            Engine.Instance.AddSpriteToScene(Position, Sprite);
        }

        public override void DrawMask()
        {
            Engine.Instance.AddSpriteToScene(Position, _mask);
        }
    }
}
