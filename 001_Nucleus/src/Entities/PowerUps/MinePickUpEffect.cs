/*
 * An entity showing the mines text sprite that hands its lifecycle to a PowerUpPickUpEffect it
 * owns. The reset, spawn, deactivate, update and draw overrides each call the base first and then
 * forward to the effect, so the effect always runs after the entity's own base work for that step.
 */
using PelraFen;
using PelraFen.Entities;
using Microsoft.Xna.Framework;
using Nucleus.Processes;
using Nucleus.Screens;

namespace Nucleus.Entities.PowerUps
{
    public class MinePickUpEffect : Entity<MinePickUpEffect>
    {
        PowerUpPickUpEffect _effect;

        public MinePickUpEffect()
        {
            Sprite  = Engine.Instance.LoadContent<Sprite>("sprites/minesText").Clone(false);
            // The effect is given this entity, so it acts on this entity's sprite and state.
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
