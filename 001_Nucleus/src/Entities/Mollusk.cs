/*
 * Variant of Bacteria with its own sprite and a collision circle whose radius is half the sprite
 * width. Each update runs the base update and then turns the sprite.
 */
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using PelraFen.Particles;
using PelraFen.Renderer;
using Microsoft.Xna.Framework;

namespace Nucleus.Entities
{
    public class Mollusk : Bacteria<Mollusk>
    {
        public Mollusk()
        {
            Sprite = Engine.Instance.LoadContent<Sprite>("Sprites\\Mollusk");
            CollisionCircle = new BoundingCircle
            {
                Radius = Sprite.Width/2f,
                Position = Vector2.Zero,
            };
        }

        public override void Update()
        {
            base.Update();
            // The sprite turns by 0.01 on every Update call, so how fast it spins depends on how
            // often Update runs.
            Sprite.Rotation += 0.01f;
        }
    }
}
