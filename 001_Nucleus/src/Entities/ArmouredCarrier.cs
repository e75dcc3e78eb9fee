/*
 * A spinning enemy that cycles through three timed states. It waits armoured for a random 3 to 9
 * seconds, spins down over about a second, then opens and sprays blood cells in a turning ring for
 * 2 seconds before closing again. While armoured, any hit except from the nucleus only plays a
 * clank sound. Once open, projectile hits flash it red and reach the base collision handling.
 * ChangeState is the only place that switches state, and it restarts _stateEnterTime, which every
 * per-state timer reads.
 */
using PelraFen;
using PelraFen.Collision;
using PelraFen.Effects;
using PelraFen.Events;
using PelraFen.Particles;
using PelraFen.Physics;
using PelraFen.Processes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Nucleus.Events;
using Nucleus.Processes;
using Nucleus.Config;
using PelraFen.Entities;

namespace Nucleus.Entities
{
    /// <summary>
    /// The three phases ChangeState steps through in declaration order, wrapping from
    /// ReleasingChildren back to JustWaiting.
    /// </summary>
    public enum ArmouredCarrierState
    {
        JustWaiting,
        SlowingDown,
        ReleasingChildren
    }

    public class ArmouredCarrier : Bacteria<ArmouredCarrier>
    {
        const int ClosedAnimationFrame = 0;

        const int OpenAnimationFrame = 1;

        /// <summary>
        /// Minimum gap in milliseconds between child releases; a release needs strictly more than
        /// this since the last one.
        /// </summary>
        const int TimeBetweenSpawningEachChild = 50;

        /// <summary>
        /// While true, collisions only play the armour sound and skip base handling; it is false
        /// only during ReleasingChildren.
        /// </summary>
        bool _isArmoured;

        readonly ParticleSystem _buildingParticleSystem;

        readonly ParticleSystem _releasingParticleSystem;

        bool _releasingBabies;

        int _startedReleasingTime;

        ArmouredCarrierState _state;

        /// <summary>
        /// Game time in whole milliseconds when the current state began (or when the carrier was
        /// activated); the wait, the spin-down ramp, the spin-up ramp and the 2 s release window
        /// all measure from it.
        /// </summary>
        int _stateEnterTime;

        float _startingVelocityForSlowDown;

        double _lastChildReleaseTime;

        /// <summary>
        /// Random length of the armoured wait in milliseconds, refreshed each time the carrier
        /// closes again.
        /// </summary>
        int _nextDurationTillRelease;

        readonly SoundEffect _armourSfx;

        SoundEffectInstance _armourSfxInstance;

        float _defaultRotationSpeed, _rotationChangeSpeed, _rotationSpeed;

        /// <summary>
        /// Launch angle in radians for the next child; it grows by π/4 on every release tick and is
        /// never wrapped, so each eight ticks make one full turn.
        /// </summary>
        float _lastReleaseAngle;

        /// <summary>
        /// Number of live children from this carrier: raised on each spawn, lowered by each child's
        /// death callback, and used to cap releases.
        /// </summary>
        int _childEntityCount;

        public ArmouredCarrier()
        {
            _isArmoured = true;

            _defaultRotationSpeed = 0.03f;
            _rotationChangeSpeed  = 0.003f;
            Sprite                = Engine.Instance.LoadContent<Sprite>("sprites/armouredCarrier").Clone(false);

            MaskSprite          = Sprite.Clone(false);
            MaskSprite.Material = Engine.Instance.LoadContent<Material>("materials/armouredCarrierMask");
            _buildingParticleSystem = Engine.Instance.LoadContent<ParticleSystem>("particles/armouredCarrierInside");
            ((CircleAreaEmitterShape) _buildingParticleSystem.GetEmitter("Emitter 1").EmitterShape).Radius = 50f;
            _releasingParticleSystem                                                                       = Engine.Instance.LoadContent<ParticleSystem>("particles/armouredCarrierInside");
            ((CircleAreaEmitterShape) _releasingParticleSystem.GetEmitter("Emitter 1").EmitterShape).Radius = 50f;

            Settings = GameState.Instance.Settings.GetSettings<BacteriaSettings>("ArmouredCarrier");

            // The collision radius is half of the sprite width minus 100, so a sprite 300 wide
            // collides within a radius of 100.
            CollisionCircle = new BoundingCircle
                              {
                                  Radius   = (Sprite.Width - 100) / 2,
                                  Position = Vector2.Zero
                              };
            CollisionsActive = true;

            _state = ArmouredCarrierState.JustWaiting;
            SetNextDurationUntilRelease();
            _armourSfx         = Engine.Instance.LoadContent<SoundEffect>("sounds/armour");
            _armourSfxInstance = _armourSfx.CreateInstance();
            // An XNA pitch of 0.5 raises the armour sound by half an octave.
            _armourSfxInstance.Pitch = 0.5f;
        }

        void SetNextDurationUntilRelease()
        {
            // NextDouble gives [0, 1), so the wait falls in [3000, 9000) ms; for example 0.25
            // gives (0.25 + 0.5) * 6000 = 4500 ms.
            _nextDurationTillRelease = (int) ((GlobalState.Random.NextDouble() + 0.5) * 6000);
        }

        protected override void ResetInstance()
        {
            base.ResetInstance();
            _isArmoured     = true;
            _state          = ArmouredCarrierState.JustWaiting;
            // Returns a reused carrier to its armoured waiting state at full spin speed.
            _rotationSpeed = _defaultRotationSpeed;
        }

        public override void Activate()
        {
            base.Activate();
            // Starts the first wait from activation time, so the release countdown does not
            // include time spent before activation.
            _stateEnterTime = (int) GlobalState.Time.TotalGameTime.TotalMilliseconds;
        }

        public override void HandleCollision(CollisionInfo collisionInfo)
        {
            // Collisions with the nucleus are ignored entirely: no sound, no tint and no base
            // handling.
            if(collisionInfo.Collidable.CollisionFilter.Category == CollisionFilters.NucleusCategory)
            {
                return;
            }

            if(_isArmoured)
            {
                // The sound restarts only after the previous clank has stopped, so repeated hits
                // do not stack overlapping sounds.
                if(_armourSfxInstance.State == SoundState.Stopped)
                {
                    _armourSfxInstance.Play();
                }
                return;
            }

            if(collisionInfo.Collidable.CollisionFilter.Category == CollisionFilters.ProjectileCategory)
            {
                // Flashes red on a projectile hit; a 300 ms Wait process then calls
                // ChangeTintToWhite to restore the colour.
                Sprite.Color = Color.Red;

                Wait wait = Wait.Create(300);
                wait.Then(CallBack.Create(ChangeTintToWhite));
                ProcessManager.Attach(wait);
            }

            base.HandleCollision(collisionInfo);
        }

        void ChangeTintToWhite()
        {
            Sprite.Color = Color.White;
        }

        public override void Update()
        {
            base.Update();

            // Rotation advances by a fixed amount per update, not per unit of time, so the spin
            // rate follows the frame rate.
            Sprite.Rotation += _rotationSpeed;

            switch(_state)
            {
                case ArmouredCarrierState.JustWaiting:
                {
                    if(_rotationSpeed < _defaultRotationSpeed)
                    {
                        // Spins back up over the first second of waiting. SmoothStep clamps its
                        // amount to [0, 1], so at 500 ms the amount 0.5 gives 0.015, and from 1000
                        // ms on it gives the full 0.03.
                        _rotationSpeed = MathHelper.SmoothStep(0f, _defaultRotationSpeed, (float) (GlobalState.Time.TotalGameTime.TotalMilliseconds - _stateEnterTime) / 1000);
                    }

                    double time = GlobalState.Time.TotalGameTime.TotalMilliseconds - _stateEnterTime;

                    // Once the random wait has passed, the carrier moves on to SlowingDown.
                    if(time > _nextDurationTillRelease)
                    {
                        ChangeState();
                    }
                    break;
                }
                case ArmouredCarrierState.SlowingDown:
                {
                    SlowDown();
                    break;
                }
                case ArmouredCarrierState.ReleasingChildren:
                {
                    ReleaseChildren();
                    break;
                }
            }
            MaskSprite.UpdateAnimation((int) GlobalState.Time.TotalGameTime.TotalMilliseconds);
        }

        void ReleaseChildren()
        {
            double time = GlobalState.Time.TotalGameTime.TotalMilliseconds;

            // Spawns at most one child per update, once more than 50 ms has passed since the last
            // release. The angle still advances when SpawnBaby returns early because of the cap.
            if(time - _lastChildReleaseTime > TimeBetweenSpawningEachChild)
            {
                _lastChildReleaseTime = time;
                SpawnBaby();
                _lastReleaseAngle += MathHelper.PiOver4;
            }

            // After 2000 ms open, it closes and returns to waiting. That window gives roughly 39
            // release ticks at most.
            if(time - _stateEnterTime > 2000)
            {
                ChangeState();
            }
        }

        void SlowDown()
        {
            // Eases the spin from 0.03 down to 0 over one second from entering the state; at 500
            // ms it is 0.015.
            _rotationSpeed = MathHelper.SmoothStep(_defaultRotationSpeed, 0, (float) (GlobalState.Time.TotalGameTime.TotalMilliseconds - _stateEnterTime) / 1000);
            // SmoothStep clamps, so at or past 1000 ms it returns exactly 0. That ends the
            // spin-down and opens the carrier.
            if(_rotationSpeed > 0)
            {
                return;
            }

            _rotationSpeed = 0;
            ChangeState();
        }

        public override void ChangeState()
        {
            // Advances the state machine one step and applies each state's entry changes: the
            // animation frame, the armour flag and a new wait length when closing.
            switch(_state)
            {
                case ArmouredCarrierState.JustWaiting:
                {
                    _startingVelocityForSlowDown = Velocity;
                    _state                      = ArmouredCarrierState.SlowingDown;
                    break;
                }
                case ArmouredCarrierState.SlowingDown:
                {
                    _state         = ArmouredCarrierState.ReleasingChildren;
                    Sprite.Animation.CurrentFrame = OpenAnimationFrame;
                    _isArmoured = false;
                    break;
                }
                case ArmouredCarrierState.ReleasingChildren:
                {
                    Sprite.Animation.CurrentFrame = ClosedAnimationFrame;
                    _isArmoured                  = true;
                    _state                       = ArmouredCarrierState.JustWaiting;
                    SetNextDurationUntilRelease();
                    break;
                }
            }
            // Stamped after every transition, so the next state's timer starts from zero.
            _stateEnterTime = (int) GlobalState.Time.TotalGameTime.TotalMilliseconds;
        }

        public override void Draw()
        {
            Engine.Instance.AddSpriteToScene(Position, Sprite);
        }

        void SpawnBaby()
        {
            // The cap is checked before incrementing, so at most 21 children from one carrier can
            // be alive at once.
            if(_childEntityCount > 20)
            {
                return;
            }

            var baby = Entity<BloodCell>.New();
            baby.ActivationDelay = 0;
            // Decrements the live count when this child dies, which frees room under the cap.
            baby.DeathCallback += b => _childEntityCount--;
            _childEntityCount ++;
            var babyPosition = new Vector2 {X = Position.X, Y = Position.Y};
            baby.Position = babyPosition;

            // The push direction is the unit vector at the current angle: 0 gives (1, 0) and π/4
            // gives about (0.707, 0.707).
            baby.ApplyForce(new Force
                            {
                                Direction = new Vector2
                                            {
                                                X = (float) System.Math.Cos(_lastReleaseAngle),
                                                Y = (float) System.Math.Sin(_lastReleaseAngle)
                                            },
                                Acceleration = 2000,
                                Velocity     = 2000,
                                Damping      = 0.9f
                            });

            // The new cell is handed off by raising a SpawnEntityEvent that carries it.
            SpawnEntityEvent e = SpawnEntityEvent.New();
            e.Entity = baby;
            EventManager.RaiseEvent(e);
        }
    }
}
