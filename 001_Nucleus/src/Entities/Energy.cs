/*
 * Energy pickup entity that floats with a ring sprite and an orbiting particle emitter until
 * something collides with it. The first collision switches it to Collected, fixes a unit direction
 * toward the nucleus and fires pickup particles. Update then speeds it along that direction, and
 * once it is within the nucleus radius of the world centre it adds Amount to the nucleus health
 * and marks itself dead. Spawn and Deactivate attach and cancel the reused emitter process along
 * with render layer membership. Any energy older than 15 seconds since spawn is marked dead.
 */
using System;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using Microsoft.Xna.Framework;
using Nucleus.Processes;
using PelraFen.Processes;

namespace Nucleus.Entities
{
    public class Energy : Entity<Energy>
    {
        /// <summary>
        /// While collected, speed grows by 500 per second and is clamped to 0..1200, so from zero
        /// it reaches the cap after 2.4 seconds.
        /// </summary>
        private const float Acceleration = 500f;
        private const float VelocityDamping = 1.8f;
        private const int MaxSpeed = 1200;

        private EnergyState _state;
        private Vector2 _worldCenter;
        private float _nucleusRadiusSquared;
        private float _emitterRotation;
        private float _emitterRadius;
        private Vector2 _directionToNucleus;
        private Repeat _emitterProcess;

        public Energy()
        {
            Sprite = Engine.Instance.LoadContent<Sprite>("sprites/energyRing");
            Sprite.Color = Color.FromNonPremultiplied(243, 219, 58, 255);
            CollisionCircle = new BoundingCircle { Radius = 100f };
            ContactDamage = 0;
            CollisionFilter = new CollisionFilter
                                  {
                                      Category = CollisionFilters.EnergyCategory,
                                      Mask = CollisionFilters.EnergyMask
                                  };
            CausesDamageOnImpact = false;
            Collidable = true;

            // Half the nucleus sprite width, squared on the next line so Update can compare
            // against DistanceSquared without a square root.
            _nucleusRadiusSquared = GameState.Instance.Nucleus.Sprite.Width / 2;
            _nucleusRadiusSquared *= _nucleusRadiusSquared;
            _worldCenter = GameState.Instance.World.WorldCenter;
            // The emitter circle sits 10 pixels inside the sprite edge: (width - 20) / 2.
            _emitterRadius = ((Sprite.Width - 20) / 2);

            // ReleaseOnRemoval is false so this one process object outlives Cancel and can be
            // Reset and attached again on the next Spawn.
            _emitterProcess = Repeat.Create(UpdateParticles, 50);
            _emitterProcess.ReleaseOnRemoval = false;
        }

        public PelraFen.Particles.ParticleSystem Particles { get; set; }

        public PelraFen.Particles.ParticleSystem PickedUpParticles { get; set; }
        public int Amount { get; set; }

        protected override void ResetInstance()
        {
            base.ResetInstance();
            _state = EnergyState.Floating;
            Collected = false;
        }

        public override void Spawn()
        {
            base.Spawn();
            GameState.Instance.RenderLayers.EntityLayer.Add(this);

            _emitterProcess.Reset();
            ProcessManager.Attach(_emitterProcess);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            GameState.Instance.RenderLayers.EntityLayer.Remove(this);

            _emitterProcess.Cancel();
        }

        public override void HandleCollision(CollisionInfo collisionInfo)
        {
            // Only the first collision counts, so the direction and the pickup burst are set once.
            if (_state == EnergyState.Collected)
            {
                return;
            }

            _state = EnergyState.Collected;
            _directionToNucleus = GameState.Instance.Nucleus.Position - Position;
            // Normalized so each frame moves exactly Velocity * elapsed seconds toward the
            // nucleus.
            _directionToNucleus.Normalize();
            PickedUpParticles.Trigger(Position, Vector2.Zero);
        }

        public override void Update()
        {
            base.Update();
            var elapsedTime = GlobalState.Time.ElapsedGameTime.TotalSeconds;

            if (_state == EnergyState.Collected)
            {
                Velocity += (Acceleration * (float)elapsedTime);
                Velocity = MathHelper.Clamp(Velocity, 0, MaxSpeed);

                Position += _directionToNucleus * Velocity * (float)elapsedTime;

                var position = Position;
                float nucleusDistance;
                Vector2.DistanceSquared(ref position, ref _worldCenter, out nucleusDistance);
                // Arrival is measured against the world centre using the squared radius from the
                // constructor.
                if (nucleusDistance < _nucleusRadiusSquared)
                {
                    GameState.Instance.Nucleus.IncreaseHealth(Amount);
                    Dead = true;
                }
            }

            // Lifetime cap: 15000 ms after SpawnTime the entity dies whether or not it was
            // collected.
            if (GlobalState.Time.TotalGameTime.TotalMilliseconds - SpawnTime > 15000)
            {
                Dead = true;
            }
        }

        public bool Collected { get; set; }

        private void UpdateParticles()
        {
            // The angle advances one full turn per second of game time and is reset to 0 once it
            // passes 2π.
            _emitterRotation += MathHelper.TwoPi * (float)GlobalState.Time.ElapsedGameTime.TotalSeconds;

            if (_emitterRotation > MathHelper.TwoPi)
            {
                _emitterRotation = 0;
            }
            var p = new Vector2
            {
                X = (float)(Math.Cos(_emitterRotation) * _emitterRadius + Position.X),
                Y = (float)Math.Sin(_emitterRotation) * _emitterRadius + Position.Y
            };

            Particles.Trigger(p, Vector2.Zero);
        }

        public override void Draw()
        {
            base.Draw();

            // Once collected the ring sprite is no longer drawn; the emitter process keeps running
            // until Deactivate.
            if (_state == EnergyState.Floating)
            {
                Engine.Instance.AddSpriteToScene(Position, Sprite);
            }
        }

        private enum EnergyState
        {
            Floating,
            Collected,
        }
    }
}
