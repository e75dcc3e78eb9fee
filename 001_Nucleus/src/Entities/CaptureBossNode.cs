/*
 * Boss node that waits under outside control until SetBeserkState starts a repeating cycle: spin
 * up, charge, recover, spin up again. While spinning up it turns faster and faster for two
 * seconds, then aims at the player. While charging it speeds up, drops blood cells and bounces off
 * the world edge. While recovering it slows down and drops jellyfish. Each spawned entity is
 * recorded so that it can be killed with the node. When a node that has entered the cycle dies, it
 * asks Parent whether any nodes are still alive and raises the game-completed event if none are.
 */
using System;
using System.Collections.Generic;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using PelraFen.Events;
using static PelraFen.GlobalState;
using PelraFen.Particles;
using PelraFen.Processes;
using PelraFen.Utility;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Nucleus.Config;
using Nucleus.Events;
using Nucleus.Processes;

namespace Nucleus.Entities
{
    public class CaptureBossNode : Bacteria<CaptureBossNode>, IComparable<CaptureBossNode>
    {
        /// <summary>
        /// Per-Update rotation increment reached at the end of spin-up; the eased value is added to
        /// Rotation every frame rather than being set once.
        /// </summary>
        private const float MaxRotationSpeed = 0.1f;
        /// <summary>
        /// Speed gained per second while charging; from zero it reaches MaxSpeed of 500 after one
        /// second.
        /// </summary>
        private const float Acceleration = 500;
        private const float MaxSpeed = 500;
        /// <summary>
        /// Minimum milliseconds between jellyfish spawns; the test is strictly greater-than, so the
        /// real gap is at least 301 ms and is rounded up to whole frames.
        /// </summary>
        private const float SpawnRateWhileRecovering = 300;
        /// <summary>
        /// Minimum milliseconds between blood-cell spawns while charging; the same strict test
        /// applies.
        /// </summary>
        private const float SpawnRateWhileCharging = 100;
        /// <summary>
        /// Milliseconds spent in SpinningUp before the node locks a direction and charges.
        /// </summary>
        private const int SpinUpTime = 2000;
        private readonly BacteriaSettings _settings;
        private CaptureBossNodeState _state;
        /// <summary>
        /// Game time at the last state change; SpinUp reads it to drive both the easing and the
        /// switch to charging.
        /// </summary>
        private int _stateEnterTime;
        /// <summary>
        /// Shared by Charge and Recover, so the spawn timer carries over across a state change
        /// instead of restarting.
        /// </summary>
        private int _lastSpawnTime;
        /// <summary>
        /// Every blood cell and jellyfish this node spawned, so that Killed can be called on each
        /// of them when the node dies.
        /// </summary>
        private List<IBacteria> _spawnedByMe;
        private ParticleSystem _explosionSparksParticleSystem;
        private ParticleSystem _explosionShockWave;
        private SoundEffect _explosionMainSfx;

        public CaptureBossNode()
        {
            // Settings are read under the key "CaptureBossNode" and are applied again in
            // ResetInstance through InitializeBase.
            _settings = GameState.Instance.Settings.GetSettings<BacteriaSettings>("CaptureBossNode");
            Sprite = Engine.Instance.LoadContent<Sprite>("sprites/captureBoss");
            Sprite.Depth = 1;
            Collidable = true;
            // The collision circle fits inside the sprite: radius is half its width.
            CollisionCircle = new BoundingCircle { Radius = (float)Sprite.Width / 2 };
            CollisionFilter = new CollisionFilter { Category = CollisionFilters.BossCategory, Mask = CollisionFilters.BossMask };
            CausesDamageOnImpact = true;

            _explosionSparksParticleSystem = Engine.Instance.LoadContent<ParticleSystem>("particles/nucleusExplosionMain");
            _explosionShockWave = Engine.Instance.LoadContent<ParticleSystem>("particles/nucleusExplosion");
            // Killed spawns the two priority particle systems loaded above as this node's death
            // effect.
            ExplosionParticleSystem = null;
            _explosionSparksParticleSystem.SetPrioritySystem();
            _explosionShockWave.SetPrioritySystem();
            _spawnedByMe = new List<IBacteria>(128);
            // ManagerControlled has no branch in Update, so the node only runs its base behaviour
            // until SetBeserkState is called.
            _state = CaptureBossNodeState.ManagerControlled;

            FluidDistortionSizeOnDeath = 900;

            _explosionMainSfx = Engine.Instance.LoadContent<SoundEffect>("sounds/nucleusExplosionMain");
        }

        /// <summary>
        /// Must be non-null by the time a node dies outside ManagerControlled, because
        /// HandleCollision then calls AnyNodesLeftAlive on it.
        /// </summary>
        public CaptureBossManager Parent { get; set; }

        public bool InPosition { get; set; }

        /// <summary>
        /// Starts the cycle and stamps the entry time, so the spin-up easing begins at zero elapsed
        /// milliseconds.
        /// </summary>
        public void SetBeserkState()
        {
            _state = CaptureBossNodeState.SpinningUp;
            _stateEnterTime = (int)Time.TotalGameTime.TotalMilliseconds;
        }

        protected override void ResetInstance()
        {
            base.ResetInstance();
            // Reapplies the settings, returns control to the manager and clears the spawned list,
            // so a reused instance cannot kill entities spawned in an earlier life.
            InitializeBase(_settings);
            _state = CaptureBossNodeState.ManagerControlled;
            _spawnedByMe.Clear();
        }

        public override void Activate()
        {
            base.Activate();
            CollisionsActive = true;
        }

        public override void Update()
        {
            base.Update();
            switch (_state)
            {
                case CaptureBossNodeState.SpinningUp:
                    SpinUp();
                    break;
                case CaptureBossNodeState.Charging:
                    Charge();
                    break;
                case CaptureBossNodeState.Recovering:
                    Recover();
                    break;
            }
        }

        private void SpinUp()
        {
            // Milliseconds since SpinningUp began; this value is both the easing time and the exit
            // test.
            double diff = (Time.TotalGameTime.TotalMilliseconds - _stateEnterTime);
            if (diff > SpinUpTime)
            {
                // Aims at the player's position at this moment; the direction stays fixed for the
                // whole charge.
                Direction = GameState.Instance.PlayerInfo.Position - Position;
                Direction.Normalize();
                ChangeState();
            }
            // The increment eases quadratically from 0 toward 0.1 over 2000 ms, so the spin speeds
            // up as spin-up goes on.
            Rotation += Easing.Ease(EasingType.Quadratic, (int)diff, 0, MaxRotationSpeed, SpinUpTime);
        }

        private void Charge()
        {
            // Milliseconds truncated to int to match _lastSpawnTime.
            int timeMs = (int)Time.TotalGameTime.TotalMilliseconds;

            if (timeMs - _lastSpawnTime > SpawnRateWhileCharging)
            {
                _lastSpawnTime = timeMs;
                // A pooled blood cell appears at the node with no activation delay; the
                // SpawnEntityEvent hands it to whatever adds entities to the world.
                var bloodCell = Entity<BloodCell>.New();
                bloodCell.Position = Position;
                bloodCell.ActivationDelay = 0;
                var spawnBloodEvent = EventBase<SpawnEntityEvent>.New();
                spawnBloodEvent.Entity = bloodCell;
                EventManager.RaiseEvent(spawnBloodEvent);
                _spawnedByMe.Add(bloodCell);
            }

            float deltaSeconds = (float)Time.ElapsedGameTime.TotalSeconds;
            // At 60 updates per second, deltaSeconds is about 0.0167, so Velocity grows by about
            // 8.3 per update until it is clamped at 500.
            Velocity += Acceleration * deltaSeconds;
            if (Velocity > MaxSpeed)
            {
                Velocity = MaxSpeed;
            }
            Position += Direction * (Velocity * deltaSeconds);

            // Inward normal, from the node toward the world center; it is used only when the
            // node's circle touches or passes the world radius.
            Vector2 normal = GameState.Instance.World.WorldCenter - Position;
            if (Vector2.Distance(Position, GameState.Instance.World.WorldCenter) + CollisionCircle.Radius >= GameState.Instance.World.WorldRadius)
            {
                normal.Normalize();
                // Reflecting off the inward normal sends the node back into the world, and the
                // state moves on to Recovering.
                Direction = Vector2.Reflect(Direction, normal);
                ChangeState();
            }
        }

        private void Recover()
        {
            int timeMs = (int)Time.TotalGameTime.TotalMilliseconds;

            if (timeMs - _lastSpawnTime > SpawnRateWhileRecovering)
            {
                _lastSpawnTime = timeMs;
                var jellyFish = Entity<Jellyfish>.New();
                jellyFish.Position = Position;
                jellyFish.ActivationDelay = 0;
                var spawnBloodEvent = EventBase<SpawnEntityEvent>.New();
                spawnBloodEvent.Entity = jellyFish;
                EventManager.RaiseEvent(spawnBloodEvent);
                _spawnedByMe.Add(jellyFish);
            }

            // Decay is per Update, not per second, so it depends on frame rate: from 500 it takes
            // 211 updates (0.95^211 ≈ 2e-5) to fall to 0.01, about 3.5 s at 60 fps.
            Velocity *= 0.95f;
            Position += Direction * (Velocity * (float)Time.ElapsedGameTime.TotalSeconds);
            if (Velocity <= 0.01f)
            {
                Velocity = 0;
                ChangeState();
            }
        }

        /// <summary>
        /// Steps the cycle forward; ManagerControlled has no case and stays as it is, but the entry
        /// timestamp is updated in every case.
        /// </summary>
        private void ChangeState()
        {
            switch (_state)
            {
                case CaptureBossNodeState.SpinningUp:
                    _state = CaptureBossNodeState.Charging;
                    break;
                case CaptureBossNodeState.Charging:
                    _state = CaptureBossNodeState.Recovering;
                    break;
                case CaptureBossNodeState.Recovering:
                    _state = CaptureBossNodeState.SpinningUp;
                    break;
            }
            _stateEnterTime = (int)Time.TotalGameTime.TotalMilliseconds;
        }

        public override void HandleCollision(CollisionInfo collisionInfo)
        {
            // Hitting the nucleus while moving only bounces the node and advances its state; in
            // SpinningUp or ManagerControlled the same hit takes the damage path below.
            if (collisionInfo.Collidable.CollisionFilter.Category == CollisionFilters.NucleusCategory
                && (_state == CaptureBossNodeState.Charging || _state == CaptureBossNodeState.Recovering))
            {
                // Outward normal from the world center; the reflection sends the node back away
                // from the center.
                Vector2 normal = Position - GameState.Instance.World.WorldCenter;
                normal.Normalize();
                Direction = Vector2.Reflect(Direction, normal);
                ChangeState();
            }
            else
            {
                // Flashes red; the wait-then-callback chain sets the tint back to white 300 ms
                // later.
                Sprite.Color = Color.Red;

                var waitProcess = Wait.Create(300);
                waitProcess.Then(CallBack.Create(ChangeTintToWhite));
                ProcessManager.Attach(waitProcess);

                // Dead is checked after base handling, because that call is what can mark the node
                // dead.
                base.HandleCollision(collisionInfo);
                
                if (Dead)
                {
                    _explosionMainSfx.Play();
                    foreach (var spawned in _spawnedByMe)
                    {
                        // Calls Killed on each spawned entity, whether or not it is still alive.
                        spawned.Killed();
                    }
                    
                    // Based on the current implementation of bacteria, they should never destroy each other
                    // Therefore, the Parent will always have knowledge of who is alive and when the level is completed
                    if (_state != CaptureBossNodeState.ManagerControlled && !Parent.AnyNodesLeftAlive())
                    {
                        // Raised only by the node whose death leaves Parent with no living nodes,
                        // and only if that node had left manager control.
                        EventManager.RaiseEvent(EventBase<GameCompletedEvent>.New());
                    }
                }
            }
        }

        public override void Killed()
        {
            // The explosions spawn only on the first kill; base.Killed still runs on every call.
            if (!Dead)
            {
                var explosion = Entity<OneShotParticleEntity>.New();
                // Each one-shot entity lives exactly as long as its system's longest duration, so
                // both effects play to the end.
                explosion.Lifetime = _explosionSparksParticleSystem.LongestDuration;
                explosion.ParticleSystem = _explosionSparksParticleSystem;
                explosion.Position = Position;
                explosion.RenderParticles = true;
                var spawnEventMain = EventBase<SpawnEntityEvent>.New();
                spawnEventMain.Entity = explosion;
                EventManager.RaiseEvent(spawnEventMain);

                explosion = Entity<OneShotParticleEntity>.New();
                explosion.Lifetime = _explosionShockWave.LongestDuration;
                explosion.ParticleSystem = _explosionShockWave;
                explosion.Position = Position;
                explosion.RenderParticles = true;
                var spawnEvent = EventBase<SpawnEntityEvent>.New();
                spawnEvent.Entity = explosion;
                EventManager.RaiseEvent(spawnEvent);
            }
            base.Killed();
        }

        /// <summary>
        /// CallBack target that ends the red damage flash.
        /// </summary>
        private void ChangeTintToWhite()
        {
            Sprite.Color = Color.White;
        }

        /// <summary>
        /// Orders nodes by distance to the player's current position, nearest first. For example, A
        /// at 100 units and B at 250 gives -1, and equal distances give 0. Distances are recomputed
        /// on every call, so the order changes as the player moves.
        /// </summary>
        public int CompareTo(CaptureBossNode other)
        {
            Vector2 playerPosition = GameState.Instance.PlayerInfo.Position;
            float distanceA = (Position - playerPosition).Length();
            float distanceB = (other.Position - playerPosition).Length();
            if (distanceA != distanceB)
            {
                if (distanceA < distanceB)
                {
                    return -1;
                }
                return 1;
            }
            return 0;
        }
    }
}
