/*
 * Controls the player ship. Move-input events set its heading and speed. Each Update damps, clamps
 * and integrates that motion, keeps the ship inside the circular world, handles contacts found by
 * a swept-sphere test on the world collision grid and moves the camera to follow. The two-argument
 * constructor supplies the world and settings that Update reads. Initialize creates the flash
 * process that Deactivate, Reset and RemoveInvulnerability use, so it must run before them. A
 * damaging contact while vulnerable and outside the tutorial marks the ship dead, raises a
 * destroyed event and spawns an explosion; Reset revives it with a new invulnerability period.
 */
using System;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Effects;
using PelraFen.Entities;
using PelraFen.Events;
using PelraFen.Particles;
using PelraFen.Processes;
using PelraFen.Steering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Nucleus.Config;
using Nucleus.Events;
using Nucleus.Processes;
using Ray = PelraFen.Collision.Ray;

namespace Nucleus.Entities
{
    public class Ship : Entity<Ship>
    {
        private const int ShipContactDamage = 30;
        private const int TurnLeftStartFrame = 1;
        private const int TurnRightStartFrame = 7;
        private const float FrameChangeHysterisis = 0.09f;
        /// <summary>
        /// Applied to Velocity every Update, so with no input a speed of 400 becomes 360, then 324,
        /// until it falls under 20 and is set to zero.
        /// </summary>
        private const float Damping = 0.9f;
        /// <summary>
        /// Speed added per move event, multiplied by the acceleration multiplier and the input
        /// length; a full-length input at multiplier 1 adds 150.9.
        /// </summary>
        private const float Acceleration = 150.9f;
        private const int NumTurningFramesPerSide = 6;
        private World _world;
        private bool _isDead;
        private bool _invulnerable;
        /// <summary>
        /// 1 normally and 2 during a speed boost; while above 1, Update also takes 2 nucleus health
        /// each frame the ship moves faster than 50.1.
        /// </summary>
        private float _maxSpeedMultiplier;
        private float _accelerationMultiplier;
        private PlayerSettings _settings;
        private readonly Vector2 _screenCenter;
        private readonly Vector2 _shieldOrigin;
        private Vector2 _previousDirection;
        /// <summary>
        /// Value used for all four sprite colour channels, toggled between 255 and 10 while the
        /// ship is invulnerable.
        /// </summary>
        private int _invulnerabilityFlashValue;
        private readonly Vector2 _weaponAttachmentPoint;
        private readonly Vector2[] _thrusterAttachmentPoints;
        private bool _inputEnabled;
        private readonly ParticleSystem _deathExplosionParticleSystem;
        private readonly ParticleSystem _thrusterParticleSystem;
        private readonly ConeEmitterShape _thrusterParticleSystemEmitter;
        private readonly CollisionCheckResult _sweptSphereCollisionResults;
        private int _targetTurningFrame;
        private int _currentTurningFrame;
        private readonly SoundEffect _pickUpSfx;
        private readonly SoundEffectInstance _pickUpSfxInstance;
        private readonly SoundEffect _explodeSfx;
        private readonly SoundEffectInstance _explodeSfxInstance;
        /// <summary>
        /// Game time in milliseconds of the last Reset; it is 0 until then, so a new ship's
        /// invulnerable period counts from game time zero.
        /// </summary>
        private int _invulnerabilityStartTime;
        private Repeat _flashProcess;

        public Ship()
        {
            _invulnerable = true;
            _maxSpeedMultiplier = 1f;
            _accelerationMultiplier = 1f;
            _inputEnabled = true;
            CastsShadows = true;
            Sprite = Engine.Instance.LoadContent<Sprite>(@"sprites\ship");
            MaskSprite = Sprite.Clone();
            MaskSprite.Material = Engine.Instance.LoadContent<Material>("materials/shipMask");
            Sprite.Depth = 2;
            _invulnerabilityFlashValue = 255;
            _screenCenter = new Vector2(Engine.Instance.GetScreenWidth() / 2, Engine.Instance.GetScreenHeight() / 2);
            CollisionCircle = new BoundingCircle { Radius = 30, Position = _screenCenter };
            CollisionFilter = new CollisionFilter { CollisionGroup = CollisionFilters.PlayerItemsGroup, Category = CollisionFilters.PlayerCategory, Mask = CollisionFilters.PlayerMask };
            ContactDamage = ShipContactDamage;
            _sweptSphereCollisionResults = new CollisionCheckResult();
            _deathExplosionParticleSystem = Engine.Instance.LoadContent<ParticleSystem>(@"Particles\PlayerExplosion");
            var explosionEmitter = _deathExplosionParticleSystem.GetEmitter("Emitter 1");
            var shape = (CircleAreaEmitterShape)explosionEmitter.EmitterShape;
            shape.Radius = 100;
            // Registered with the manager once here; every death explosion entity is handed this
            // same system.
            GameContext.Current.ParticleSystemManager.Add(_deathExplosionParticleSystem);

            _thrusterParticleSystem = Engine.Instance.LoadContent<ParticleSystem>("particles/playerThruster");
            var thrusterEmitter = _thrusterParticleSystem.GetEmitter("Basic Emitter");
            _thrusterParticleSystemEmitter = (ConeEmitterShape)thrusterEmitter.EmitterShape;
            _thrusterParticleSystemEmitter.ConeWidth = 0.2f;

            _weaponAttachmentPoint = new Vector2(0, -20);
            _thrusterAttachmentPoints = new Vector2[2];
            _thrusterAttachmentPoints[0] = new Vector2(0, -26);
            // Ship-local thruster offsets, 26 units either side along Y; Update rotates them by
            // the ship's rotation before use.
            _thrusterAttachmentPoints[1] = new Vector2(0, 26);

            // Avoidance circle of radius 150; Update keeps its centre one radius ahead of the ship
            // along Direction.
            AvoidanceArea = new CircularObstacle(150, Vector2.Zero) { SeenFrom = SeenFromState.Outside };

            EventManager.Subscribe<MoveShipEvent>(MoveShip);
            EventManager.Subscribe<DropMineEvent>(DropMine);
            EventManager.Subscribe<SpeedBoostEvent>(IncreaseTopSpeed);
            EventManager.Subscribe<SpeedBoostDeactivatedEvent>(RestoreTopSpeed);

            _pickUpSfx = Engine.Instance.LoadContent<SoundEffect>(@"sounds/ManaPickedUp");
            _pickUpSfxInstance = _pickUpSfx.CreateInstance();

            _explodeSfx = Engine.Instance.LoadContent<SoundEffect>(@"sounds/shipExplosion");
            _explodeSfxInstance = _explodeSfx.CreateInstance();
        }

        public Ship(World world, PlayerSettings settings)
            : this()
        {
            _world = world;
            _settings = settings;
        }

        public Camera2D Camera { get; set; }
        public CircularObstacle AvoidanceArea { get; set; }

        public bool IsDead
        {
            get { return _isDead; }
        }

        private void IncreaseTopSpeed(IEvent obj)
        {
            _maxSpeedMultiplier = 2f;
        }

        private void RestoreTopSpeed(IEvent obj)
        {
            _maxSpeedMultiplier = 1f;
        }

        private void DropMine(IEvent obj)
        {
            // With no mines left nothing is spawned and the count stays at zero; otherwise one
            // mine is used up before the new one is created.
            if (GameState.Instance.MineCount == 0)
            {
                return;
            }

            GameState.Instance.MineCount -= 1;

            var entity = Entity<Mine>.New();
            entity.Position = Position;
            entity.Direction = Direction;

            // The mine starts at the ship's position and heading and enters the game through this
            // event rather than being added directly.
            var spawnEntityEvent = EventBase<SpawnEntityEvent>.New();
            spawnEntityEvent.Entity = entity;
            EventManager.RaiseEvent(spawnEntityEvent);
        }

        public void Initialize()
        {
            _flashProcess = Repeat.Create(() =>
            {
                // Toggles the brightness between 255 and 10 every InvulnerabilityFlashSpeed
                // interval, with no repeat limit.
                _invulnerabilityFlashValue = _invulnerabilityFlashValue == 255 ? 10 : 255;
            }, _settings.InvulnerabilityFlashSpeed.Value);
            // Reset reattaches this same instance after Deactivate or RemoveInvulnerability cancel
            // it.
            _flashProcess.ReleaseOnRemoval = false;
            ProcessManager.Attach(_flashProcess);

            UpdateCameraPosition();
        }

        public override void Spawn()
        {
            base.Spawn();
            Dead = false;
            GameState.Instance.RenderLayers.EntityLayer.Add(this);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            _flashProcess.Cancel();
            GameState.Instance.RenderLayers.EntityLayer.Remove(this);
        }

        public override void Release()
        {
        }

        private void UpdateCameraPosition()
        {
            // The camera stops following the ship during the nucleus explosion and at game over.
            if (GameState.Instance.GameWorldState == GameWorldState.ShowNucleusExplosion ||
                GameState.Instance.GameWorldState == GameWorldState.GameOver)
            {
                return;
            }

            var zoom = GameState.Instance.Camera.Zoom;
            // Places the zoomed ship position at the screen centre: zoom 2, a 1280 by 720 screen
            // and the ship at (100, 50) give a translation of (-200 + 640, -100 + 360) = (440,
            // 260). The zoom comes from the game state camera, while the translation goes to this
            // ship's Camera.
            Camera.SetTranslation(Matrix.CreateTranslation((float)(-Position.X * zoom + Engine.Instance.GetScreenWidth() / 2), (float)(-Position.Y * zoom + Engine.Instance.GetScreenHeight() / 2), 0));

            GameState.Instance.WaterSimulatorTextureOffset = new Vector2(Position.X, Position.Y);
        }

        public override void Update()
        {
            if (IsDead)
                return;

            if (_invulnerable)
            {
                var gameTime = GlobalState.Time.TotalGameTime;
                // Ends invulnerability on the first frame that comes more than
                // InvulnerabilityPeriodAfterReset milliseconds after the start time.
                if (gameTime.TotalMilliseconds - _invulnerabilityStartTime > _settings.InvulnerabilityPeriodAfterReset.Value)
                {
                    RemoveInvulnerability();
                }
            }

            _thrusterParticleSystem.Update(GlobalState.Time);

            // Thruster particles, the boost health drain and the fluid wake happen only above this
            // speed; Velocity is a scalar speed along Direction.
            if (Velocity > 50.1f)
            {
                for (int i = 0; i < _thrusterAttachmentPoints.Length; i++)
                {
                    Vector2 position = GetTransformedPositions(_thrusterAttachmentPoints[i]);
                    _thrusterParticleSystemEmitter.Direction = (-Direction);
                    // Each rotated thruster point emits backwards, with a speed equal to this
                    // frame's travel distance divided by 140.
                    _thrusterParticleSystem.Trigger(Position + position, (-Direction) * (Velocity * (float)GlobalState.Time.ElapsedGameTime.TotalSeconds / 140f));
                }

                if (_maxSpeedMultiplier > 1f)
                {
                    GameState.Instance.Nucleus.DecreaseHealth(2);
                }

                GameState.Instance.Fluid.Distort((int)Position.X, (int)Position.Y, 100);
            }

            // Damping comes before the cap: with MaxSpeed 300 and multiplier 1, a speed of 500
            // becomes 450 and is then clamped to 300.
            Velocity = Damping * Velocity;
            float maxSpeed = _settings.MaxSpeed.Value * _maxSpeedMultiplier;
            Velocity = MathHelper.Clamp(Velocity, -maxSpeed, maxSpeed);

            // Speeds under 20, negative ones included, become 0, so a glide ends after a finite
            // number of frames.
            if (Velocity < 20)
            {
                Velocity = 0;
            }

            var oldPosition = Position;
            Position = Position + Direction * (float)(Velocity * GlobalState.Time.ElapsedGameTime.TotalSeconds);
            CollisionCircle.Position = Position;
            AvoidanceArea.Center = Position + (Direction * AvoidanceArea.Radius);

            // This may replace the new Position with a slide from oldPosition, which is why it
            // runs after the move.
            KeepInWorldBounds(oldPosition);

            // Sweeps the collision circle from the final position along Direction over this
            // frame's travel distance, filling the reused result buffer.
            _world.CollisionGrid.SweepSphere(new Ray { Position = this.Position, Direction = this.Direction, Length = Velocity * (float)GlobalState.Time.ElapsedGameTime.TotalSeconds }, CollisionCircle.Radius, this.CollisionFilter, _sweptSphereCollisionResults);
            if (_sweptSphereCollisionResults.NumNodes > 0)
            {
                for (int i = 0; i < _sweptSphereCollisionResults.NumNodes; i++)
                {
                    var result = new CollisionInfo { Collidable = _sweptSphereCollisionResults.ProxyNodes[i].Collidable };
                    // This overload checks _isDead, so once one hit kills the ship, the rest of
                    // this frame's hits are skipped.
                    HandleCollision(result);
                }
            }

            UpdateCameraPosition();

            MaskSprite.Rotation = Sprite.Rotation;
            Sprite.Color = new Color(_invulnerabilityFlashValue, _invulnerabilityFlashValue, _invulnerabilityFlashValue, _invulnerabilityFlashValue);
        }

        private void MoveShip(IEvent obj)
        {
            // Move events are ignored from DisableInput until the next Reset.
            if (!_inputEnabled) return;
            var ev = (MoveShipEvent)obj;
            _previousDirection = Direction;

            var direction = ev.Direction;
            // Half the input is added to the heading, with no normalization here; heading (1, 0)
            // with input (0, 1) gives (1, 0.5).
            Direction += direction / 2.0f;
            Velocity += Acceleration * _accelerationMultiplier * ev.InputLength;
        }

        private Vector2 GetTransformedPositions(Vector2 localPosition)
        {
            var rotationMatrix = Matrix.CreateRotationZ(GetRotation());
            Vector2 transformedPosition;
            Vector2.Transform(ref localPosition, ref rotationMatrix, out transformedPosition);
            return transformedPosition;
        }

        public void SetSpeedAndAccelerationMultipliers(float maxSpeedMultiplier, float accelerationMultiplier)
        {
            // Speed-boost start and end events later overwrite only the speed multiplier, setting
            // it to 2 or 1.
            _maxSpeedMultiplier = maxSpeedMultiplier;
            _accelerationMultiplier = accelerationMultiplier;
        }

        private void KeepInWorldBounds(Vector2 oldPosition)
        {
            // No correction is made while the whole collision circle lies within WorldRadius, that
            // is, while the centre distance plus the circle's radius is at most WorldRadius.
            if (Vector2.Distance(Position, _world.WorldCenter) + CollisionCircle.Radius <= _world.WorldRadius)
                return;

            var origin = Position - _world.WorldCenter;
            origin.Normalize();

            var velocityVector = origin;
            var temp = velocityVector.Y;
            // Swapping the components and negating one turns the outward unit vector (x, y) into
            // the tangent (y, -x); for example, outward (1, 0) gives (0, -1).
            velocityVector.Y = -velocityVector.X;
            velocityVector.X = temp;

            float dotValue;
            var direction = Direction;
            direction.Normalize();
            Vector2.Dot(ref velocityVector, ref direction, out dotValue);
            // The ship restarts from oldPosition and slides along the tangent by the heading's
            // tangential share of this frame's travel: heading straight out gives no movement, and
            // heading along the wall keeps full speed.
            Position = oldPosition + dotValue * velocityVector * (Velocity * (float)GlobalState.Time.ElapsedGameTime.TotalSeconds);
        }

        public void Reset()
        {
            _isDead = false;
            _invulnerable = true;
            _invulnerabilityStartTime = (int)GlobalState.Time.TotalGameTime.TotalMilliseconds;
            // Rewound and attached again because RemoveInvulnerability or Deactivate may have
            // cancelled it.
            _flashProcess.Reset();
            ProcessManager.Attach(_flashProcess);

            Velocity = 0;
            _accelerationMultiplier = 1f;
            _maxSpeedMultiplier = 1f;
            _inputEnabled = true;
        }

        public void RemoveInvulnerability()
        {
            _invulnerable = false;
            // Restores full brightness in case the flash was on its dim value.
            _invulnerabilityFlashValue = 255;
            _flashProcess.Cancel();
        }

        public override void HandleCollision(CollisionInfo collision)
        {
            if (_isDead) return;
            HandleCollision(collision.Collidable);
        }

        private void HandleCollision(ICollidable collidee)
        {
            // Stays true on every path, since CollideWithMana always returns true, so the collidee
            // is always notified.
            var handled = true;
            
            if (collidee.CollisionFilter.Category == CollisionFilters.EnergyCategory)
            {
                handled = CollideWithMana(collidee);
            }

            if (handled)
            {
                collidee.HandleCollision(new CollisionInfo { Collidable = this });
            }

            if (!collidee.CausesDamageOnImpact)
            {
                return;
            }

            // The collidee has already been notified at this point, but invulnerability or
            // tutorial mode stops the ship from dying.
            if (_invulnerable || GameState.Instance.IsTutorial)
            {
                return;
            }

            _explodeSfxInstance.Play();

            // Six distortions at x ± 20 and y − 20, 0 and + 20 around the ship, passing 500 where
            // the thruster wake passes 100.
            GameState.Instance.Fluid.Distort((int)Position.X - 20, (int)Position.Y - 20, 500);
            GameState.Instance.Fluid.Distort((int)Position.X - 20, (int)Position.Y, 500);
            GameState.Instance.Fluid.Distort((int)Position.X - 20, (int)Position.Y + 20, 500);

            GameState.Instance.Fluid.Distort((int)Position.X + 20, (int)Position.Y - 20, 500);
            GameState.Instance.Fluid.Distort((int)Position.X + 20, (int)Position.Y, 500);
            GameState.Instance.Fluid.Distort((int)Position.X + 20, (int)Position.Y + 20, 500);

            // Set before the events are raised so that later hits this frame, Update and Draw all
            // see the ship as dead.
            _isDead = true;
            EventManager.RaiseEvent(EventBase<ShipDestroyedEvent>.New());
            var explosion = Entity<OneShotParticleEntity>.New();
            explosion.ParticleSystem = _deathExplosionParticleSystem;
            explosion.Position = Position;
            explosion.Lifetime = 2000;
            explosion.RenderParticles = true;
            var spawnEntityEvent = EventBase<SpawnEntityEvent>.New();
            spawnEntityEvent.Entity = explosion;
            EventManager.RaiseEvent(spawnEntityEvent);
        }

        private bool CollideWithMana(ICollidable collidee)
        {
            // The cast requires every energy-category collidee to be an Energy; the sound plays
            // only on the contact that first collects it.
            var energyParticle = (Energy)collidee;
            if (!energyParticle.Collected)
            {
                _pickUpSfxInstance.Play();
                energyParticle.Collected = true;
            }

            return true;
        }

        public override void Draw()
        {
            if (IsDead) return;
            Engine.Instance.AddSpriteToScene(Position, Sprite);
            _thrusterParticleSystem.Render(GameState.Instance.Camera.Transform);
        }

        public override void DrawMask()
        {
            Engine.Instance.AddSpriteToScene(Position, MaskSprite);
        }

        public void DisableInput()
        {
            _inputEnabled = false;
        }
    }
}
