/*
 * A wandering boss that spins and cycles through state objects. It steps from spinning to a
 * warning build-up to firing four beams from points on its rim, then back to spinning. The beams
 * stay axis-aligned in the ball's local frame; Draw places them with its rotation and position,
 * and CheckBeamCollisions moves the player into that frame to test distance. The state objects
 * drive the cycle through ChangeState and the FiringBeams and PoweringBeams flags. Projectile hits
 * briefly tint the sprite red, and death plays an explosion sound and spawns two one-shot particle
 * entities.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Effects;
using PelraFen.Entities;
using PelraFen.Events;
using PelraFen.Particles;
using PelraFen.Steering;
using PelraFen.Steering.Behaviours;
using Nucleus.Events;

namespace Nucleus.Entities
{
    public class SpikeyBeamBall : Bacteria<SpikeyBeamBall>
    {
        private const int MaxChildren = 10;

        private readonly Sprite _beamMainSprite;
        private readonly Sprite _beamBaseSprite;
        private readonly Color _beamColor;

        private readonly SpikeyBeamBallSettings _settings;

        private readonly ParticleSystem _preFiringBuildUpParticleSystem;
        private readonly ParticleSystem _beamOne;
        private readonly ParticleSystem _beamTwo;
        private readonly ParticleSystem _beamThree;
        private readonly ParticleSystem _beamFour;
        private readonly ConeEmitterShape _beamEmitterOne;
        private readonly ConeEmitterShape _beamEmitterTwo;

        /// <summary>
        /// Beam origins in local space, at half the sprite width along +X, +Y, -X and -Y.
        /// </summary>
        private readonly Vector2[] _beamPositions;
        /// <summary>
        /// Passed to the player on a beam hit so the player can tell a beam struck it.
        /// </summary>
        private readonly EnemyBeamCollidable _enemyBeamCollidable;

        private readonly IState _preparingToSpawnBabiesState;
        private readonly IState _spawningBabiesState;
        private readonly IState _spinningUpState;
        private readonly IState _spinningState;
        private readonly IState _preparingToFireState;
        private readonly IState _firingState;
        private IState _currentState;

        private readonly CollisionCheckResult _collisionCheckResult;
        private int _numChildrenSpawned;

        private ParticleSystem _explosionSparksParticleSystem;
        private ParticleSystem _explosionShockWave;
        private SoundEffect _explosionMainSfx;

        public SpikeyBeamBall()
        {
            // Settings come from the shared settings store under this key and are applied in Spawn
            // through InitializeBase.
            _settings = GameState.Instance.Settings.GetSettings<SpikeyBeamBallSettings>("SpikeyBeamBall");

            Sprite = Engine.Instance.LoadContent<Sprite>("sprites/spikeyBeamBall").Clone(false);

            // The mask is a copy of the sprite drawn with its own material.
            MaskSprite = Sprite.Clone(false);
            MaskSprite.Material = Engine.Instance.LoadContent<Material>("materials/spikeyBeamBallMask");

            _preFiringBuildUpParticleSystem = Engine.Instance.LoadContent<ParticleSystem>("particles/spikeyBallPreFiring");

            //Beam Path stuff
            _beamOne = Engine.Instance.LoadContent<ParticleSystem>("particles/beamParticles");
            _beamTwo = Engine.Instance.LoadContent<ParticleSystem>("particles/beamParticles");
            _beamThree = Engine.Instance.LoadContent<ParticleSystem>("particles/beamParticles");
            _beamFour = Engine.Instance.LoadContent<ParticleSystem>("particles/beamParticles");

            // Both cone emitters are taken from _beamOne's first two emitters; the casts throw if
            // those shapes are not cones.
            _beamEmitterOne = (ConeEmitterShape) _beamOne.Emitters[0].EmitterShape;
            _beamEmitterTwo = (ConeEmitterShape) _beamOne.Emitters[1].EmitterShape;

            // The hit radius is 250 less than the sprite width, halved in integer maths, e.g. a
            // width of 650 gives 200.
            CollisionCircle = new BoundingCircle { Radius = (Sprite.Width - 250) / 2 };
            CollisionFilter = new CollisionFilter
                                  {
                                      Category = CollisionFilters.BossCategory,
                                      Mask = CollisionFilters.BossMask
                                  };

            CastsShadows = true;

            _beamMainSprite = Engine.Instance.LoadContent<Sprite>("sprites/nucleusBeamMain").Clone(false);
            _beamColor = new Color(189, 22, 191, 0);
            _beamMainSprite.Color = _beamColor;
            _beamMainSprite.Width = 600;
            _beamMainSprite.Height = 30;

            _beamBaseSprite = Engine.Instance.LoadContent<Sprite>("sprites/nucleusBeamBase").Clone(false);
            _beamBaseSprite.Color = _beamColor;

            _explosionSparksParticleSystem = Engine.Instance.LoadContent<ParticleSystem>("particles/nucleusExplosionMain");
            _explosionShockWave = Engine.Instance.LoadContent<ParticleSystem>("particles/nucleusExplosion");
            _explosionSparksParticleSystem.SetPrioritySystem();
            _explosionShockWave.SetPrioritySystem();
            _explosionMainSfx = Engine.Instance.LoadContent<SoundEffect>("sounds/nucleusExplosionMain");

            ExplosionParticleSystem = null;

            _enemyBeamCollidable = new EnemyBeamCollidable
                                       {
                                           CollisionFilter = new CollisionFilter
                                                                 {
                                                                     Category = CollisionFilters.EnemyBeamCategory,
                                                                     Mask = CollisionFilters.EnemyBeamMask
                                                                 }
                                       };

            // For i = 0..3 the angle is i·90°, so with width w the points are about (w/2, 0), (0,
            // w/2), (-w/2, 0) and (0, -w/2).
            _beamPositions = new Vector2[4];
            for (var i = 0; i < 4; i++)
            {
                var beamPosition = new Vector2
                                       {
                                           X = (float)Math.Cos(i * MathHelper.PiOver2) * (Sprite.Width / 2),
                                           Y = (float)Math.Sin(i * MathHelper.PiOver2) * (Sprite.Width / 2)
                                       };

                _beamPositions[i] = beamPosition;
            }
            
            // Radians added to Rotation on each Update, about 785 updates per turn.
            RotationSpeed = .008f;

            // Each state object keeps a reference to this ball; ChangeState cycles through four of
            // them.
            _preparingToSpawnBabiesState = new PreparingToSpawnBabies(this);
            _spawningBabiesState = new SpawningBabiesState(this);
            _spinningUpState = new SpinningUpState(this);
            _spinningState = new SpinningState(this);
            _preparingToFireState = new PreparingToFireState(this);
            _firingState = new FiringState(this);

            // Starts in the spinning state, and its Enter runs in Activate.
            _currentState = _spinningState;

            _collisionCheckResult = new CollisionCheckResult();

            FluidDistortionSizeOnDeath = 900;
        }
        
        public float RotationSpeed { get; set; }

        public bool FiringBeams { get; set; }

        public bool PoweringBeams { get; set; }

        /// <summary>
        /// Raised by ChildSpawned and lowered by ChildDied, so it tracks the jellyfish children
        /// that are alive.
        /// </summary>
        public int NumChildrenSpawned
        {
            get
            {
                return _numChildrenSpawned;
            }
        }

        /// <summary>
        /// Clears the beam flags and the child count; _currentState is kept across resets.
        /// </summary>
        protected override void ResetInstance()
        {
            base.ResetInstance();

            FiringBeams = false;
            PoweringBeams = false;

            _numChildrenSpawned = 0;
        }

        public override void Spawn()
        {
            base.Spawn();
            InitializeBase(_settings);
        }

        public override void Activate()
        {
            base.Activate();

            // Steering combines wandering with staying inside the world circle, shrunk by half the
            // sprite width so the ball stays within the world.
            var wander = SteeringBehaviourBase<WanderingBehaviour>.New();
            var stayInsideCircle = SteeringBehaviourBase<StayInsideCircleBehaviour>.New();
            stayInsideCircle.Radius = GameState.Instance.World.WorldRadius - Sprite.Width / 2;
            stayInsideCircle.CircleCenter = GameState.Instance.World.WorldCenter;

            var vehicle = SimpleVehicle.New(wander, stayInsideCircle);
            vehicle.Position = Position;
            vehicle.MaxSpeed = 100;
            vehicle.Speed = 50;
            vehicle.MaxForce = 50;
            vehicle.Radius = Sprite.Width / 2;
            SteeringComponent = GameContext.Current.SteeringManager.CreateAndRegisterComponent(this, vehicle);

            // The current state is entered only after the steering component exists, and
            // collisions are switched on last.
            _currentState.Enter();
            CollisionsActive = true;
        }

        public override void Killed()
        {
            // The explosion sound and particles run only on the first kill, while Dead is still
            // false.
            if (!Dead)
            {
                _explosionMainSfx.Play();

                var sparksEntity = Entity<OneShotParticleEntity>.New();
                // Each effect entity lives as long as its particle system's longest duration.
                sparksEntity.Lifetime = _explosionSparksParticleSystem.LongestDuration;
                sparksEntity.ParticleSystem = _explosionSparksParticleSystem;
                sparksEntity.Position = Position;
                sparksEntity.RenderParticles = true;
                var spawnEvent = SpawnEntityEvent.New();
                spawnEvent.Entity = sparksEntity;
                EventManager.RaiseEvent(spawnEvent);

                var shockWaveEntity = Entity<OneShotParticleEntity>.New();
                shockWaveEntity.Lifetime = _explosionShockWave.LongestDuration;
                shockWaveEntity.ParticleSystem = _explosionShockWave;
                shockWaveEntity.Position = Position;
                shockWaveEntity.RenderParticles = true;
                spawnEvent = SpawnEntityEvent.New();
                spawnEvent.Entity = shockWaveEntity;
                EventManager.RaiseEvent(spawnEvent);

                // Exits the current state so that any effects it started end with the ball.
                if (_currentState != null)
                {
                    _currentState.Exit();
                }
            }

            base.Killed();
        }

        /// <summary>
        /// Exits the current state and enters the next one: SpinningUp and Firing lead to Spinning,
        /// Spinning to PreparingToFire, and PreparingToFire to Firing. Any other state is exited
        /// and entered again.
        /// </summary>
        public override void ChangeState()
        {
            _currentState.Exit();

            if (_currentState is SpinningUpState)
            {
                _currentState = _spinningState;
            }
            else if (_currentState is SpinningState)
            {
                _currentState = _preparingToFireState;
            }
            else if (_currentState is PreparingToFireState)
            {
                _currentState = _firingState;
            }
            else if (_currentState is FiringState)
            {
                _currentState = _spinningState;
            }

            _currentState.Enter();
        }

        public override void Update()
        {
            base.Update();

            // The state logic runs before the rotation step, so states see last frame's angle.
            _currentState.Execute();

            Rotation += RotationSpeed;
            // Wraps to 0 rather than subtracting 2π, so the small overshoot is dropped.
            if (Rotation > MathHelper.TwoPi)
            {
                Rotation = 0;
            }

            _preFiringBuildUpParticleSystem.Update(GlobalState.Time);
        }

        /// <summary>
        /// Fires the build-up particles at the four local beam points; Draw renders the system with
        /// the ball's world matrix.
        /// </summary>
        public void PowerTheBeams()
        {
            for (var i = 0; i < _beamPositions.Length; i++)
            {
                _preFiringBuildUpParticleSystem.Trigger(_beamPositions[i], Vector2.Zero);
            }
        }

        /// <summary>
        /// Tests the player against each beam as a segment in the ball's local frame and reports at
        /// most one hit per call.
        /// </summary>
        public void CheckBeamCollisions()
        {
            // Inverting rotate-then-translate maps world points into local space, where beam 0
            // runs along +X.
            var md = Matrix.CreateRotationZ(Rotation) * Matrix.CreateTranslation(Position.X, Position.Y, 0);

            Matrix.Invert(ref md, out md);

            var player = GameState.Instance.PlayerInfo;
            // The hit radius is twice the player width, compared squared; a width of 10 gives
            // radius 20 and a hit under 400.
            var playerRad = player.Width * 2;

            var playerLocalSpace = Vector2.Transform(player.Position, md);

            // Beam 0 runs from its origin 600 units along +X (the main sprite width); beams 1, 2
            // and 3 follow +Y, -X and -Y in turn.
            var distance = CollisionGrid.SqDistPointSegment(_beamPositions[0], new Vector2 { X = _beamPositions[0].X + _beamMainSprite.Width, Y = _beamPositions[0].Y }, playerLocalSpace);
            if (distance < playerRad * playerRad)
            {
                player.HandleCollision(new CollisionInfo { Collidable = _enemyBeamCollidable });
                return;
            }

            distance = CollisionGrid.SqDistPointSegment(_beamPositions[1], new Vector2 { X = _beamPositions[1].X, Y = _beamPositions[1].Y + _beamMainSprite.Width }, playerLocalSpace);
            if (distance < playerRad * playerRad)
            {
                player.HandleCollision(new CollisionInfo { Collidable = _enemyBeamCollidable });
                return;
            }

            distance = CollisionGrid.SqDistPointSegment(_beamPositions[2], new Vector2 { X = _beamPositions[2].X - _beamMainSprite.Width, Y = _beamPositions[2].Y}, playerLocalSpace);
            if (distance < playerRad * playerRad)
            {
                player.HandleCollision(new CollisionInfo { Collidable = _enemyBeamCollidable });
                return;
            }

            distance = CollisionGrid.SqDistPointSegment(_beamPositions[3], new Vector2 { X = _beamPositions[3].X, Y = _beamPositions[3].Y - _beamMainSprite.Width }, playerLocalSpace);
            if (distance < playerRad * playerRad)
            {
                player.HandleCollision(new CollisionInfo { Collidable = _enemyBeamCollidable });
            }
        }

        /// <summary>
        /// The base handles damage first, so Dead may be true by the next check.
        /// </summary>
        public override void HandleCollision(CollisionInfo collisionInfo)
        {
            base.HandleCollision(collisionInfo);

            if (Dead && _currentState != null)
            {
                _currentState.Exit();
            }

            // Only projectile hits trigger the tint flash.
            if (collisionInfo.Collidable.CollisionFilter.Category != CollisionFilters.ProjectileCategory)
            {
                return;
            }

            Sprite.Color = Color.Red;

            // A 300 ms wait chained to a callback that returns the tint to white, attached to the
            // process manager.
            var toRedProcess = global::Nucleus.Processes.Wait.Create(300);
            toRedProcess.Then(global::Nucleus.Processes.CallBack.Create(ChangeTintToWhite));

            PelraFen.Processes.ProcessManager.Attach(toRedProcess);
        }

        private void ChangeTintToWhite()
        {
            Sprite.Color = Color.White;
        }

        public override void Draw()
        {
            base.Draw();

            // The build-up particles show while the beams are powering or firing, transformed by
            // the sprite rotation, position and camera.
            if (PoweringBeams || FiringBeams)
            {
                var worldMatrix = Matrix.CreateRotationZ(Sprite.Rotation) * Matrix.CreateTranslation(Position.X, Position.Y, 0) * GameState.Instance.Camera.Transform;
                _preFiringBuildUpParticleSystem.Render(worldMatrix);
            }

            if (!FiringBeams)
            {
                return;
            }

            // Each beam origin is rotated and translated into the world before its base and main
            // sprites are drawn there.
            for (var i = 0; i < _beamPositions.Length; i++)
            {
                var worldMatrix = Matrix.CreateRotationZ(Rotation) * Matrix.CreateTranslation(Position.X, Position.Y, 0);
                var worldPosition = Vector2.Transform(_beamPositions[i], worldMatrix);

                Engine.Instance.AddSpriteToScene(worldPosition, _beamBaseSprite);
                Engine.Instance.AddSpriteToScene(worldPosition, _beamBaseSprite);

                // Beam i points at Rotation + i·90°, matching the local axes used in
                // CheckBeamCollisions, and is pulled back into range when it passes 2π.
                _beamMainSprite.Rotation = Rotation + (i * MathHelper.PiOver2);
                if (_beamMainSprite.Rotation > MathHelper.TwoPi)
                    _beamMainSprite.Rotation = _beamMainSprite.Rotation - MathHelper.TwoPi;

                Engine.Instance.AddSpriteToScene(worldPosition, _beamMainSprite);
                Engine.Instance.AddSpriteToScene(worldPosition, _beamMainSprite);
            }
        }

        /// <summary>
        /// Lowers the live child count when a jellyfish child dies.
        /// </summary>
        public void ChildDied(Bacteria<Jellyfish> obj)
        {
            _numChildrenSpawned = NumChildrenSpawned - 1;
        }

        public void ChildSpawned(Jellyfish entity)
        {
            _numChildrenSpawned = NumChildrenSpawned + 1;
        }
    }
}
