/*
 * An entity that shows power-up text and hands its lifecycle to a PowerUpPickUpEffect. Reset,
 * spawn, deactivate, update and draw each run the base entity step first. Each then passes the
 * same call on to the effect, which was built with this entity as its owner.
 */
using PelraFen;
using PelraFen.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus.Entities.PowerUps
{
    public class WeaponUpPickUpEffect : Entity<WeaponUpPickUpEffect>
    {
        private readonly PowerUpPickUpEffect _effect;

        public WeaponUpPickUpEffect()
        {
            Sprite = Engine.Instance.LoadContent<Sprite>("sprites/powerUpText").Clone(false);
            // Built after Sprite is assigned, so the effect is given an entity whose sprite is
            // already set.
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
