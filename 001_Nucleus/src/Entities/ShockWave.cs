/*
 * A sprite that grows from scale 0 to full size over Duration milliseconds after SpawnTime, then
 * marks itself dead. The spawner sets Duration. Spawn and Deactivate add it to and remove it from
 * the entity layer.
 */
using PelraFen;
using PelraFen.Entities;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;
using Nucleus.Scenes;

namespace Nucleus.Entities
{
    public class ShockWave : Entity<ShockWave>
    {
        public ShockWave()
        {
            Sprite = Engine.Instance.LoadContent<Sprite>("sprites/Shockwave").Clone();
            Scale = 0;
        }

        public int Duration
        {
            get; set;
        }

        protected override void ResetInstance()
        {
            base.ResetInstance();
            // The scale goes back to 0 so a reset instance starts growing from nothing again.
            Scale = 0;
        }

        public override void Spawn()
        {
            base.Spawn();
            GameState.Instance.RenderLayers.EntityLayer.Add(this);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            GameState.Instance.RenderLayers.EntityLayer.Remove(this);
        }

        public override void Update()
        {
            base.Update();
            // For example, with Duration 500 and 250 ms since spawn, progress is 0.5 and the
            // sprite is scaled by 0.5. SmoothStep clamps progress above 1.
            float progress = (float)(GlobalState.Time.TotalGameTime.TotalMilliseconds - SpawnTime) / Duration;
            Sprite.Scale(MathHelper.SmoothStep(0,1,progress));

            // The check is strictly greater than, so the wave lives one frame past the moment its
            // scale reaches 1.
            if (GlobalState.Time.TotalGameTime.TotalMilliseconds - SpawnTime > Duration)
            {
                Dead = true;
            }
        }

        public override void Draw()
        {
            base.Draw();
            Engine.Instance.AddSpriteToScene(Position, Sprite);
        }
    }
}
