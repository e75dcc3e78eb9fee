/*
 * Shows the life-up text sprite and passes reset, spawn, deactivate, update and draw on to a
 * PowerUpPickUpEffect built around this entity. Each override runs the base entity step first and
 * then the effect's matching step, so the effect always acts after the entity's own step in the
 * same call.
 */
using PelraFen;
using PelraFen.Entities;
using PelraFen.Events;
using Microsoft.Xna.Framework;

namespace Nucleus.Entities.PowerUps
{
    public class LifeUpPickUpEffect : Entity<LifeUpPickUpEffect>
    {
        private PowerUpPickUpEffect _effect;

        public LifeUpPickUpEffect()
        {
            Sprite = Engine.Instance.LoadContent<Sprite>("sprites/lifeUpText").Clone();
            _effect = new PowerUpPickUpEffect(this);
        }

        protected override void ResetInstance()
        {
            base.ResetInstance();
            _effect.ResetInstance();
        }

        public override void Spawn()
        {
            base.Spawn();
            _effect.Spawn();
        }

        public override void Deactivate()
        {
            base.Deactivate();
            _effect.Deactivate();
        }

        public override void Update()
        {
            base.Update();
            _effect.Update();
        }

        public override void Draw()
        {
            base.Draw();
            _effect.Draw();
        }
    }
}
