/*
 * Models a stationary nucleus whose stored energy doubles as its health. The energy drains while
 * other collidables overlap it and while its rotating beams fire, and the nucleus ends in a timed
 * explosion. Each Update runs an area check, subtracts each overlapping collidable's contact
 * damage, and raises a died event once energy reaches zero outside the tutorial. Beam firing is
 * switched on and off by subscribed events. After Explode, Update skips normal work and instead
 * waits two seconds for the main blast while brightening and then dimming the light. Spawn must
 * run before the exploding phase, since that phase reads the light Spawn creates.
 */
using System;
using System.Collections.Generic;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Effects;
using PelraFen.Entities;
using PelraFen.Events;
using PelraFen.Particles;
using PelraFen.Processes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Nucleus.Config;
using Nucleus.Events;
using Nucleus.Processes;
using MatrixEffectParameterBinding = PelraFen.Effects.MatrixEffectParameterBinding;
using Ray = PelraFen.Collision.Ray;
using Sprite = PelraFen.Sprite;

namespace Nucleus.Entities
{
    public class Nucleus : Entity<Nucleus>
    {
        /// <summary>
        /// Sizes the per-beam arrays. The beam loops run over the whole array, so all ten beams are
        /// always rotated, collision-checked and drawn together.
        /// </summary>
        private const int MaxBeams = 10;
        /// <summary>
        /// Radians added to Rotation on every non-exploding Update.
        /// </summary>
        private const float RotationSpeed = 0.0008f;
        /// <summary>
        /// Length of the ray cast from Position along each beam's angle.
        /// </summary>
        private const int BeamLength = 1100;
        /// <summary>
        /// Passed to SweepSphere as the sweep size for each beam ray.
        /// </summary>
        private const int BeamWidth = 15;
        private const float BeamRotationSpeed = 0.0008f;
        private readonly NucleusSettings _settings;
        private readonly GameState _gameState;
        /// <summary>
        /// Reused on every Update and cleared before each area check, so it only ever holds the
        /// current frame's overlaps.
        /// </summary>
        private readonly CollisionCheckResult _areaCheckResult;
        private readonly ParticleSystem _particleEffect;
        /// <summary>
        /// Game time in milliseconds of the last centre particle trigger, used so the effect is
        /// triggered at most once per distinct game time.
        /// </summary>
        private double _lastUpdate;
        private readonly Sprite _counterRotatingMaskSprite;
        private readonly List<IEntity> _activeBeamTargets;
        private Light _light;
        private readonly ParticleSystem _manaTransferParticleSystem;
        private bool _firingBeams;
        private readonly ParticleSystem _halo;
        /// <summary>
        /// Kept between 0 and MaximumEnergy by every writer except the beam drain, which clamps
        /// only at zero; Health reports it as a percentage.
        /// </summary>
        private float _storedEnergy;
        private readonly ParticleSystem _preExplosionParticleSystem;
        private readonly ParticleSystem _explosionParticleSystem;
        /// <summary>
        /// One angle in radians per beam, randomised in FireNucleusBeams and advanced by
        /// RotateBeams.
        /// </summary>
        private float[] _beamRotations;
        /// <summary>
        /// Each entry is -1 or 1 and picks the spin direction of the matching beam.
        /// </summary>
        private int[] _beamRotationDirections;
        private CollisionFilter _beamCollisionFilter;
        private CollisionCheckResult _beamCollisionCheckResults;
        private Sprite _beamSprite;
        private NucleusBeamCollidable _beamCollidable;
        /// <summary>
        /// Game time in milliseconds when Explode ran; the main blast fires 2000 ms later.
        /// </summary>
        private double _explosionStartTime;
        private bool _hasExploded;
        private Light _largeAmbientLight;
        private readonly SoundEffect _explosionMainSfx;
        private readonly SoundEffect _explosionBassSfx;
        /// <summary>
        /// Set once when energy first hits zero, so the died event is raised only once and
        /// IncreaseHealth is ignored until Reset.
        /// </summary>
        private bool _dying;
        /// <summary>
        /// Held so Reset can cancel a volume fade still running from an earlier explosion.
        /// </summary>
        private Repeat _fadeOutSongProcess;

        public Nucleus()
        {
            _activeBeamTargets = new List<IEntity>();
            Sprite = Engine.Instance.LoadContent<Sprite>("Sprites\\Nucleus");
            Sprite.Depth = 0;
            // Mask sprites feed DrawMask; the two copies are rotated in opposite directions each
            // Update.
            MaskSprite = Engine.Instance.LoadContent<Sprite>("Sprites/NucleusLightShaftsMask").Clone(false);
            MaskSprite.ChangeTexture(Engine.Instance.LoadTextureFromFile("textures/nucleusLightShaftsMask"));
            MaskMatrixTransformBinding = (MatrixEffectParameterBinding) MaskSprite.Material.FindEffectParameterBinding("MatrixTransform");
            _counterRotatingMaskSprite= Engine.Instance.LoadContent<Sprite>("Sprites/NucleusLightShaftsMask").Clone(false);
            _counterRotatingMaskSprite.ChangeTexture(Engine.Instance.LoadTextureFromFile("textures/nucleusLightShaftsMask"));
            
            _halo = Engine.Instance.LoadContent<ParticleSystem>("particles/nucleusHalo");

            _explosionMainSfx = Engine.Instance.LoadContent<SoundEffect>("sounds/nucleusExplosionMain");
            _explosionBassSfx = Engine.Instance.LoadContent<SoundEffect>("sounds/nucleusExplosionBass");

            CastsShadows = true;
            _particleEffect = Engine.Instance.LoadContent<ParticleSystem>("particles/NucleusCenter2");
            _manaTransferParticleSystem = Engine.Instance.LoadContent<ParticleSystem>("particles/manaTransfer");
            _preExplosionParticleSystem = Engine.Instance.LoadContent<ParticleSystem>("particles/nucleusExplosion");
            _explosionParticleSystem = Engine.Instance.LoadContent<ParticleSystem>("particles/nucleusExplosionMain");


            // Both explosion systems are registered with the particle manager once here, and each
            // Explode or blast reuses them through a one-shot entity.
            _preExplosionParticleSystem.SetPrioritySystem();
            _explosionParticleSystem.SetPrioritySystem();

            GameContext.Current.ParticleSystemManager.Add(_preExplosionParticleSystem);
            GameContext.Current.ParticleSystemManager.Add(_explosionParticleSystem);


            _gameState = GameState.Instance;
            _settings = _gameState.Settings.GetSettings<NucleusSettings>("Nucleus");
            // Energy starts at half the configured maximum, which Health reports as 50.
            _storedEnergy = _settings.MaximumEnergy.Value/2;

            // Fixed world position; Update also triggers the halo at these same coordinates.
            Position = new Vector2(2000, 2000);
            // The collision radius is half the sprite width, so overlap is checked against the
            // drawn body.
            CollisionCircle = new BoundingCircle()
                {
                    Radius = Sprite.Width/2,
                    Position = Position,
                };
            ContactDamage = 100000;

            CollisionFilter = new CollisionFilter()
                {
                    CollisionGroup = CollisionFilters.PlayerItemsGroup,
                    Category = CollisionFilters.NucleusCategory,
                    Mask = CollisionFilters.NucleusMask,
                };
            _areaCheckResult = new CollisionCheckResult();

            InitializeBeams();

            // The stop event is subscribed once for the entity's lifetime, while the fire event is
            // subscribed in Spawn and dropped when energy runs out.
            EventManager.Subscribe<StopFiringNucleusBeamsEvent>(StopFiringNucleusBeams);

            GameState.Instance.RenderLayers.EntityLayer.Add(this);
        }

        public int NumBeamsActive { get; set; }

        /// <summary>
        /// Restores energy to half, clears the death and explosion flags and re-enables collisions
        /// so the nucleus can be used again.
        /// </summary>
        public void Reset()
        {
            _hasExploded = false;
            _dying = false;
            _storedEnergy = _settings.MaximumEnergy.Value / 2;
            HasStartedExploding = false;
            CollisionsActive = true;

            // The fade process exists only after Explode has run.
            if (_fadeOutSongProcess != null)
            {
                _fadeOutSongProcess.Cancel();
            }
        }

        private void InitializeBeams()
        {
            _beamRotations = new float[MaxBeams];
            _beamRotationDirections = new int[MaxBeams];
            _beamCollisionFilter = new CollisionFilter()
            {
                CollisionGroup = CollisionFilters.PlayerItemsGroup,
                Category = CollisionFilters.NucleusBeamCategory,
                Mask = CollisionFilters.NucleusBeamMask,
            };
            _beamCollisionCheckResults = new CollisionCheckResult();
            _beamSprite = Engine.Instance.LoadContent<Sprite>("sprites/nucleusBeamMain").Clone(false);
            _beamSprite.Color = new Color(64, 192, 194, 0);
            _beamCollidable = new NucleusBeamCollidable();
        }

        public bool HasStartedExploding { get; set; }
        public float Health
        {
            // Converts energy to a percentage; with MaximumEnergy 1000 and 250 stored, this
            // returns 25.
            get { return _storedEnergy/_settings.MaximumEnergy.Value*100; }
            set
            {
                // The reverse conversion; for example, 120 with a maximum of 1000 gives 1200,
                // which is clamped to 1000. Only the upper bound is clamped.
                _storedEnergy = value/100*_settings.MaximumEnergy.Value;
                if (_storedEnergy > _settings.MaximumEnergy.Value)
                {
                    _storedEnergy = _settings.MaximumEnergy.Value;
                }
            }
        }
        /// <summary>
        /// Creates and spawns a fresh light on every call and subscribes to the fire event, so the
        /// fire event needs a prior Spawn before it has any effect.
        /// </summary>
        public override void Spawn()
        {
            base.Spawn();

            Dead = false;
            _light = Entity<Light>.New();
            _light.Position = Position;
            _light.Sprite.Color = new Color(25, 56, 135, 255);
            _light.Radius = 600;
            _light.Density = 0.6f;
            _light.Weight = 1.9f;
            _light.Decay = 0.99f;
            _light.Exposure.Value = 0.9f;
            _light.DrawLightShaftsEffect = true;

            
            var spawnLightEvent = EventBase<SpawnEntityEvent>.New();
            spawnLightEvent.Entity = _light;
            EventManager.RaiseEvent(spawnLightEvent);

            EventManager.Subscribe<FireNucleusBeamsEvent>(FireNucleusBeams);
        }

        /// <summary>
        /// In the normal phase this handles contact damage, the death check and beam work; in the
        /// exploding phase it only runs the blast timer and the light exposure, then returns early.
        /// </summary>
        public override void Update()
        {
            if (HasStartedExploding == false)
            {
                Rotation += RotationSpeed;

                _areaCheckResult.Clear();

                // With collisions off the result stays empty, so the loop below deals no damage.
                if (CollisionsActive)
                {
                    GameState.Instance.World.CollisionGrid.AreaCheck(CollisionCircle, CollisionFilter, _areaCheckResult);
                }
                for (int i = 0; i < _areaCheckResult.NumNodes; i++)
                {
                    // Each overlapping collidable is told it hit the nucleus before its
                    // ContactDamage is taken from the stored energy.
                    _areaCheckResult.ProxyNodes[i].Collidable.HandleCollision(new CollisionInfo()
                        {
                            Collidable = this,
                            Direction = Vector2.Zero,
                            Position = Position
                        });
                    _storedEnergy -= _areaCheckResult.ProxyNodes[i].Collidable.ContactDamage;
                    // The clamp keeps energy at exactly zero, which is what the death check below
                    // compares against.
                    if (_storedEnergy < 0)
                    {
                        _storedEnergy = 0;
                    }
                }
                // Damage from DecreaseHealth is also caught here on the next Update, since only
                // this check raises the died event. The tutorial never raises it.
                if (_storedEnergy == 0 && !_dying && GameState.Instance.IsTutorial == false)
                {
                    _dying = true;

                    CollisionsActive = false;
                
                    var diedEvent = EventBase<NucleusDiedEvent>.New();
                    EventManager.RaiseEvent(diedEvent);
                }

                if (_firingBeams)
                {
                    RotateBeams();
                    CheckBeamCollisions();
                    // The drain is a fixed amount per Update, so the firing time depends on frame
                    // count, not elapsed time.
                    _storedEnergy -= _settings.ManaSpendRate.Value;
                    // Running dry unsubscribes from the fire event, so later fire events are
                    // ignored until Spawn subscribes again. The stop event only clears the flag.
                    if (_storedEnergy <= 0 && _firingBeams)
                    {
                        _storedEnergy = 0;
                        _firingBeams = false;
                        EventManager.Unsubscribe<FireNucleusBeamsEvent>(FireNucleusBeams);
                    }
                }
            }
            else
            {
                if (_hasExploded == false)
                {
                    // Measured in game milliseconds since Explode; for example, starting at 10000
                    // ms, the blast happens on the first Update after 12000 ms.
                    if ((GlobalState.Time.TotalGameTime.TotalMilliseconds - _explosionStartTime) > 2*1000)
                    {
                        _explosionBassSfx.Play();
                        _explosionMainSfx.Play();

                        // The main blast is spawned through the same one-shot particle entity and
                        // spawn event used by Explode for the pre-explosion effect.
                        var p = Entity<OneShotParticleEntity>.New();
                        p.ParticleSystem = _explosionParticleSystem;
                        p.Position = Position;
                        p.Lifetime = _explosionParticleSystem.LongestDuration;
                        p.RenderParticles = true;

                        var spawnExplosionEvent = EventBase<SpawnEntityEvent>.New();
                        spawnExplosionEvent.Entity = p;
                        EventManager.RaiseEvent(spawnExplosionEvent);

                        _hasExploded = true;
                    }
                }
                // The light brightens by 0.1 per Update during the two-second wait, then dims by
                // 0.05 per Update after the blast. On the blast frame itself only the dimming
                // applies.
                if (_hasExploded == false)
                {
                    _light.Exposure.Value += 0.1f;
                }
                if(_hasExploded)
                {
                    _light.Exposure.Value -= 0.05f;
                }
                // Returning here stops particles, mask rotation and the halo from updating once
                // the explosion has started.
                return;
            }

            UpdateParticleSystems();

            // The opposite spins make the two light-shaft masks drawn in DrawMask counter-rotate.
            MaskSprite.Rotation += 0.001f;
            _counterRotatingMaskSprite.Rotation -= 0.001f;

            _manaTransferParticleSystem.Update(GlobalState.Time);

            _halo.Trigger(new Vector2(2000, 2000), Vector2.Zero);
            _halo.Update(GlobalState.Time);
        }

        /// <summary>
        /// Gives every beam a random start angle in [0, 2π) and an even chance of spinning either
        /// way, then turns firing on.
        /// </summary>
        void FireNucleusBeams(IEvent obj)
        {
            _firingBeams = true;
            for (int i = 0; i < _beamRotations.Length; i++)
            {
                _beamRotations[i] = (float)GlobalState.Random.NextDouble()*2*MathHelper.Pi;
                _beamRotationDirections[i] = GlobalState.Random.NextDouble() < 0.5 ? -1 : 1;
            }
        }

        void StopFiringNucleusBeams(IEvent obj)
        {
            _firingBeams = false;
        }

        private void RotateBeams()
        {
            for (int i = 0; i < _beamRotations.Length; i++)
            {
                // Each beam moves 0.0008 radians per Update in its own direction.
                _beamRotations[i] += _beamRotationDirections[i]*BeamRotationSpeed;
            }
        }

        private void CheckBeamCollisions()
        {
            for (int i = 0; i < _beamRotations.Length; i++)
            {
                // A unit vector for the beam angle; for example, an angle of π/2 gives (0, 1).
                var direction = new Vector2()
                    {
                        X = (float)Math.Cos(_beamRotations[i]),
                        Y = (float)Math.Sin(_beamRotations[i])
                    };
                var ray = new Ray()
                    {
                        Direction = direction,
                        Length = BeamLength,
                        Position = Position,
                    };
                // Casts a ray from the nucleus centre, 1100 long, and collects the collidables
                // matching the beam filter into the reused result.
                GameState.Instance.World.CollisionGrid.SweepSphere(ray, BeamWidth, _beamCollisionFilter,
                                                                   _beamCollisionCheckResults);
                if (_beamCollisionCheckResults.NumNodes > 0)
                {
                    for (int j = 0; j < _beamCollisionCheckResults.NumNodes; j++)
                    {
                        // Hits receive the shared beam collidable and the beam direction rather
                        // than the nucleus itself.
                        _beamCollisionCheckResults.ProxyNodes[j].Collidable.HandleCollision(new CollisionInfo()
                            {
                                Direction = direction,
                                Collidable = _beamCollidable,
                                Position = Position,
                            });
                    }
                }
            }
        }

        public void UpdateParticleSystems()
        {
            var gameTime = GlobalState.Time;
            // The difference is positive only when game time has advanced, so repeated calls
            // within the same time trigger the centre effect once.
            if ((gameTime.TotalGameTime.TotalMilliseconds - _lastUpdate) > 0)
            {
                _lastUpdate = gameTime.TotalGameTime.TotalMilliseconds;
                _particleEffect.Trigger(Position, Vector2.Zero);
            }
            _particleEffect.Update(gameTime);
        }

        public override void Draw()
        {
            var transform = GameState.Instance.Camera.Transform;
            _halo.Render(transform);
            _manaTransferParticleSystem.Render(transform);
            _particleEffect.Render(transform);

            // The body sprite disappears once the main blast has happened.
            if (_hasExploded == false)
            {
                Engine.Instance.AddSpriteToScene(Position, Sprite);
            }

            if (_firingBeams)
            {
                
                // The same beam sprite is re-rotated and added once per beam, so one sprite yields
                // all ten beams.
                for (int i = 0; i < _beamRotations.Length; i++)
                {
                    _beamSprite.Rotation = _beamRotations[i];
                    Engine.Instance.AddSpriteToScene(Position, _beamSprite);
                }
            }
        }

        public override void DrawMask()
        {
            Engine.Instance.AddSpriteToScene(Position, MaskSprite);
            Engine.Instance.AddSpriteToScene(Position, _counterRotatingMaskSprite);
        }

        /// <summary>
        /// Removes the target from the list of targets.
        /// </summary>
        /// <param name="target"></param>
        public void RemoveTarget(IEntity target)
        {
            // List.Remove drops only the first matching entry and does nothing if the target is
            // absent.
            _activeBeamTargets.Remove(target);
        }

        /// <summary>
        /// Starts the explosion sequence: spawns the pre-explosion effect, records the start time
        /// for Update's two-second wait, starts fading the music and disturbs the fluid at the
        /// nucleus position.
        /// </summary>
        public void Explode()
        {
            var p = Entity<OneShotParticleEntity>.New();
            p.ParticleSystem = _preExplosionParticleSystem;
            p.Position = Position;
            p.Lifetime = _preExplosionParticleSystem.LongestDuration;
            p.RenderParticles = true;

            var spawnExplosionEvent = EventBase<SpawnEntityEvent>.New();
            spawnExplosionEvent.Entity = p;
            EventManager.RaiseEvent(spawnExplosionEvent);

            HasStartedExploding = true;
            _explosionStartTime = GlobalState.Time.TotalGameTime.TotalMilliseconds;

            // The repeated process runs FadeOutSong, lowering the music volume step by step; Reset
            // cancels it.
            _fadeOutSongProcess = Repeat.Create(FadeOutSong, 30, 50);
            ProcessManager.Attach(_fadeOutSongProcess);

            GameState.Instance.Fluid.Distort((int)Position.X, (int)Position.Y, 900);
        }

        private void FadeOutSong()
        {
            // Each run lowers the media player volume by 0.02.
            MediaPlayer.Volume -= 0.02f;
        }

        /// <summary>
        /// Clamps at zero but raises no event; the next Update detects zero energy.
        /// </summary>
        public void DecreaseHealth(int amount)
        {
            _storedEnergy -= amount;
            if (_storedEnergy < 0)
            {
                _storedEnergy = 0;
            }
        }

        /// <summary>
        /// Healing is refused while dying, so a dead nucleus cannot be revived without Reset.
        /// </summary>
        public void IncreaseHealth(int amount)
        {
            if(_dying)
            {
                return;
            }
            _storedEnergy += amount;
            if(_storedEnergy > _settings.MaximumEnergy.Value)
            {
                _storedEnergy = _settings.MaximumEnergy.Value;
            }
        }
    }
}
