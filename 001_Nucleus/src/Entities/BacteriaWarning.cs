using PelraFen;
using PelraFen.Entities;
using PelraFen.Processes;
using PelraFen.Utility;
using Microsoft.Xna.Framework;
using Nucleus.Processes;

namespace Nucleus.Entities
{
    public class BacteriaWarning : Entity<BacteriaWarning>
    {

        private const int ExpandDuration = 500;
        /// <summary>
        /// Creates a new BacteriaWarning object.
        /// </summary>
        public BacteriaWarning()
        {
            Collidable = false;

            Sprite = Engine.Instance.LoadContent<Sprite>(@"Sprites\BacteriaWarning").Clone(true);
        }

        /// <summary>
        /// The radius of the warning.
        /// </summary>
        public int WarningRadius { get; set; }

        /// <summary>
        /// Spawns this instance.
        /// </summary>
        public override void Spawn()
        {
            // Size the sprite according to the radius, but clamp it so it doesn't get too big or too small
            float scale = WarningRadius / (float)Sprite.Width;
            scale = MathHelper.Clamp(scale, 0.5f, 2f);

            var initialScaleProcess = ScaleEntity.Create(this, 0, scale, ExpandDuration, EasingType.Quadratic);
            initialScaleProcess.Then(ScaleEntity.Create(this, 0, 0, 1))
                .Then(ScaleEntity.Create(this, 0, scale, ExpandDuration, EasingType.Quadratic))
                .Then(ScaleEntity.Create(this, 0, 0, 1))
                .Then(ScaleEntity.Create(this, 0, scale, ExpandDuration, EasingType.Quadratic));

            // Fade the warning out to transparent once per expansion.
            var color = Sprite.Color;
            var fadeInProcess = InterpolateSpriteColor.Create(Sprite, color, Color.Transparent, ExpandDuration + 1);
            fadeInProcess
                .Then(InterpolateSpriteColor.Create(Sprite, color, Color.Transparent, ExpandDuration + 1))
                .Then(InterpolateSpriteColor.Create(Sprite, color, Color.Transparent, ExpandDuration + 1));

            var killEntity = Wait.Create(ExpandDuration * 3);
            killEntity.Then(KillEntity.Create(this));

            ProcessManager.Attach(fadeInProcess);
            ProcessManager.Attach(initialScaleProcess);
            ProcessManager.Attach(killEntity);
        }

        /// <summary>
        /// Draws this instance.
        /// </summary>
        public override void Draw()
        {
            Engine.Instance.AddSpriteToScene(Position, Sprite);
        }
    }
}
