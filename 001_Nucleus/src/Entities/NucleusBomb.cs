/*
 * Creates a bomb entity whose collision circle covers the whole world. It also builds three
 * particle systems (shockwave edge, vertical flare, water), places all of their emitters at the
 * world centre and registers them with the particle manager. Each Update shrinks the water emitter
 * by a fixed step. On the update where that radius first reaches zero, the water system is removed
 * and a scaling process takes the sprite from InitialSize to TargetSize, with Kill chained after
 * it. The shockwave radius follows the scaled sprite edge on every update.
 */
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using PelraFen.Events;
using PelraFen.Particles;
using PelraFen.Processes;
using Microsoft.Xna.Framework;
using Nucleus.Events;
using Nucleus.Processes;

namespace Nucleus.Entities
{
    public class NucleusBomb:Entity<NucleusBomb>
    {
        public NucleusBomb()
        {
            Sprite = Engine.Instance.LoadContent<Sprite>("sprites/nucleusBomb").Clone(false);
            // The unscaled width is the reference for turning InitialSize and TargetSize into
            // scale factors, and for the shockwave radius.
            _originalSpriteWidth = Sprite.Width;
            // Starting at zero scale keeps the shockwave radius at zero until the scaling process
            // changes Scale.
            Scale = 0f;

            // Centre and radius come from the world, so the circle spans the entire world.
            CollisionCircle = new BoundingCircle
                                  {
                                      Position = GameState.Instance.World.WorldCenter,
                                      Radius = GameState.Instance.World.WorldRadius
                                  };

            _shockwaveParticles = Engine.Instance.LoadContent<ParticleSystem>("particles/nucleusBomb");
            var shockwaveEmitter = (CircleEmitterShape)_shockwaveParticles.GetEmitter("LeadingEdgeOfTheShockwave").EmitterShape;
            shockwaveEmitter.AlignDirection = true;
            // Every emitter of the system is moved to the world centre, not just the one
            // configured above.
            for (var i = 0; i < _shockwaveParticles.Emitters.Count; i++)
            {
                _shockwaveParticles.Emitters[i].EmitterShape.Position = CollisionCircle.Position;
            }
            GameContext.Current.ParticleSystemManager.Add(_shockwaveParticles); 
             
            _flareVerticalParticles = Engine.Instance.LoadContent<ParticleSystem>("particles/nucleusBombFlareVertical");
            var flareEmitter = ((ConeEmitterShape)_flareVerticalParticles.GetEmitter("Basic Emitter").EmitterShape);
            flareEmitter.ConeWidth = MathHelper.ToRadians(5f);
            for (var i = 0; i < _flareVerticalParticles.Emitters.Count; i++)
            {
                _flareVerticalParticles.Emitters[i].EmitterShape.Position = CollisionCircle.Position;
            }
            GameContext.Current.ParticleSystemManager.Add(_flareVerticalParticles);

            _waterParticles = Engine.Instance.LoadContent<ParticleSystem>("particles/nucleusBombWater");
            var waterEmitter = (CircleAreaEmitterShape)_waterParticles.GetEmitter("Water").EmitterShape;
            // Starting radius of the water ring. Update subtracts 3.4 per call, so the radius is
            // about 0.4 after 44 updates and about -3.0 on the 45th, the first at or below zero.
            waterEmitter.Radius = 150f;
            for (var i = 0; i < _waterParticles.Emitters.Count; i++)
            {
                _waterParticles.Emitters[i].EmitterShape.Position = CollisionCircle.Position;
            }
            GameContext.Current.ParticleSystemManager.Add(_waterParticles);

            Position = CollisionCircle.Position;
        }

        public float TargetSize { get; set; }
        public float InitialSize { get; set; }

        protected override void ResetInstance()
        {
            base.ResetInstance();
        }

        public override void Spawn()
        {
            base.Spawn();
        }

        public override void Update()
        {
            base.Update();
            ((CircleEmitterShape)_shockwaveParticles.GetEmitter("LeadingEdgeOfTheShockwave").EmitterShape).Radius = _originalSpriteWidth/2 * Scale;

            var waterEmitter = (CircleAreaEmitterShape)_waterParticles.GetEmitter("Water").EmitterShape;
            waterEmitter.Radius -= 3.4f;
            // True only on the single update where the radius steps from positive to zero or
            // below, so the scaling process is attached once. Later updates keep subtracting but
            // fail the second test.
            if (waterEmitter.Radius <= 0 && waterEmitter.Radius + 3.4f > 0)
            {
                GameContext.Current.ParticleSystemManager.Remove(_waterParticles);
                // Sizes become scale factors relative to the unscaled width. For a width of 200,
                // InitialSize 100 gives 0.5 and TargetSize 2000 gives 10.
                var intialScale = InitialSize / _originalSpriteWidth;
                var targetScale = TargetSize / _originalSpriteWidth;
                var scaleProcess = ScaleEntity.Create(this, intialScale, targetScale, 10000);
                // Kill is chained to follow the scaling process.
                scaleProcess.Then(CallBack.Create(Kill));
                ProcessManager.Attach(scaleProcess);
            }
            // All three systems are triggered on every update, including the water system after it
            // has left the manager.
            _shockwaveParticles.Trigger();
            _flareVerticalParticles.Trigger();
            _waterParticles.Trigger();
        }

        public override void Draw()
        {
            base.Draw();
            Engine.Instance.AddSpriteToScene(Position, Sprite);
            _flareVerticalParticles.Render(GameState.Instance.Camera.Transform);

            var waterEmitter = (CircleAreaEmitterShape)_waterParticles.GetEmitter("Water").EmitterShape;
            // Once the water radius has dropped to zero or below, the water particles are no
            // longer rendered.
            if (waterEmitter.Radius > 0)
            {
                _waterParticles.Render(GameState.Instance.Camera.Transform);
            }
        }

        private readonly ParticleSystem _shockwaveParticles;
        private readonly ParticleSystem _flareVerticalParticles;
        private readonly ParticleSystem _waterParticles;
        private readonly int _originalSpriteWidth;
    }
}
