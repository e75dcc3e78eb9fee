/*
 * Runs one play session of a game set in a circular world of radius 2000 centred at (2000, 2000).
 * The constructor fills the shared GameState singleton, builds the ship, nucleus, particle
 * entities and render scenes, and subscribes handlers to the event bus. Initialize must run after
 * Songs is set; it fills the active entity list, leaves the world in the Reseting state and starts
 * music. Update advances the shared systems every frame and then, depending on GameWorldState, the
 * level, weapon, entities, collision grid and scheduled actions. Draw renders each scene into the
 * composite and applies bloom. ScheduledActionManager and Radar are helpers that GameWorld drives
 * through GameState and its entity list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelraFen;
using PelraFen.Collision;
using PelraFen.Entities;
using PelraFen.Events;
using PelraFen.Particles;
using PelraFen.Steering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Nucleus.Entities;
using Nucleus.Entities.ParticleSystems;
using Nucleus.Entities.PowerUps;
using Nucleus.Events;
using Nucleus.FX.Bloom;
using Nucleus.Levels;
using Nucleus.FX;
using Nucleus.Scenes;
using Nucleus.Weapons;
using Nucleus.Config;
using PelraFen.Effects;

namespace Nucleus
{
    public class GameWorld
    {
        private const float WorldRadius = 2000;

        private readonly Level _level;
        private readonly GameState _gameState;

        private bool _isPaused;
        private readonly List<IEntity> _activeEntities;

        private readonly Material _composeSceneMaterial;

        /// <summary>
        /// Game time in milliseconds, truncated to int, at which the nucleus death sequence began;
        /// the camera pan in Update measures from it.
        /// </summary>
        private int _nucleusBeginDeathSequenceTime;

        private readonly Camera2D _camera;
        private readonly Ship _ship;
        private readonly FluidSimulator _fluidSimulator;
        private readonly PetriDishForeground _petriDishForeground;
        private readonly Radar _radar;
        private readonly Nucleus.Entities.Nucleus _nucleus;
        private readonly PetriDishBackground _petriDishBackground;
        private readonly CollisionGrid _collisionGrid;
        private readonly ScheduledAction _resetPlayerAction;
        private readonly PowerUpDropManager _powerUpDropManager;
        private readonly BloomEffect _bloomEffect;
        private readonly GlobalSettings _globalSettings;

        private bool _hasShutdown;

        /// <summary>
        /// Mirrored into GameState.Instance.GameWorldState by SetState, so change it only through
        /// SetState to keep the two in step.
        /// </summary>
        private GameWorldState _gameWorldState;
        /// <summary>
        /// Saved by PauseGame and restored by ResumeGame.
        /// </summary>
        private GameWorldState _stateBeforePausing;
        /// <summary>
        /// Milliseconds summed in Update only while the world is neither shut down nor paused, so
        /// pauses do not advance the death-sequence timer.
        /// </summary>
        private double _totalElapsedGameTime;

        private int _activeWeaponIndex;
        private readonly Weapon _weapon;

        private readonly PetriDishBackgroundScene _petriDishBackgroundScene;
        private readonly FluidSimulatorScene _fluidSimulatorScene;
        private readonly EntitiesScene _entityScene;
        private readonly LightShaftsScene _lightShaftsScene;
        private readonly GameUiScene _gameUiScene;
        private readonly CompositeScene _compositeScene;
        private readonly ParticleSystemEntity _energyParticles;
        private readonly ParticleSystemEntity _jellyfishTailParticles;
        private readonly ParticleSystemEntity _energyPickedUpParticles;
        private readonly ParticleSystemEntity _jellyfishExplosionParticles;
        private readonly ParticleSystemEntity _hepatitisExplosionParticles;
        private readonly ParticleSystemEntity _bloodCellExplosionParticles;
        private readonly ParticleSystemEntity _powerUpFireworksParticles;
        private bool _isTutorial;
        private readonly Highscores2.IScoreStorage _highScores;
        /// <summary>
        /// Bacteria alive in the current wave, counted up on BacteriaSpawnedEvent and down on
        /// BacteriaKilledEvent; a wave ends when it reaches 0 after the level has finished
        /// spawning.
        /// </summary>
        private int _activeBacteriaCount;

        public GameWorld(Settings settings, bool isTutorial, Highscores2.IScoreStorage highScores)
        {
            // GameState is filled before any entity is built because the ship, nucleus, radar and
            // scenes read from it as they are constructed.
            _gameState = GameState.Instance;
            _gameState.Settings = settings;
            _gameState.ScheduledActionManager = new ScheduledActionManager();
            _gameState.RenderLayers = new RenderLayers();
            _gameState.IsTutorial = isTutorial;

            // Clears the entity registry so names and entities from an earlier GameWorld do not
            // carry over.
            EntityManager.Reset();

            // The grid spans the world's full diameter in both axes, 4000 by 4000, matching a
            // world centre of (WorldRadius, WorldRadius).
            _collisionGrid = new CollisionGrid(400, (int)(WorldRadius*2), (int)(WorldRadius*2));

            var world = new World
                {
                    WorldRadius = WorldRadius,
                    WorldCenter = new Vector2(WorldRadius, WorldRadius),
                    CollisionGrid = _collisionGrid
                };

            _gameState.World = world;

            _level = new Level(isTutorial);
            _isTutorial = isTutorial;
            _highScores = highScores;

            _bloomEffect = new BloomEffect();

            _composeSceneMaterial = new Material
            {
                EffectHandle = Engine.Instance.CreateEffectFromFile("Shaders\\SceneCombine"),
                TextureHandles = new List<int>
                {
                    0,
                    0
                }
            };

            Engine.Instance.RegisterMaterial(_composeSceneMaterial);

            _camera = new Camera2D {Zoom = 0.65};
            _gameState.Camera = _camera;

            // The ship shares the camera so the view can follow it; its settings come from the
            // "Player" section.
            _ship = new Ship(world, _gameState.Settings.GetSettings<PlayerSettings>("Player")) { Camera = _camera };

            //setup weapons
            _weapon = new LaserWeapon(this);
            // The laser weapon is activated here once; Shutdown deactivates it, and ResetGame only
            // calls Reset on it.
            _weapon.Activate();

            _gameState.PlayerInfo = _ship;

            _petriDishBackground = new PetriDishBackground();
            var waterRenderer = new WaterRenderer();
            _fluidSimulator = new FluidSimulator();
            _fluidSimulator.SetRenderer(waterRenderer);
            _gameState.Fluid = _fluidSimulator;

            _energyParticles = new ParticleSystemEntity("Particles/mana");
            _energyPickedUpParticles = new ParticleSystemEntity("Particles/energyPickUp");
            _jellyfishTailParticles = new ParticleSystemEntity("particles/jellyfish_tail");
            _jellyfishExplosionParticles = new ParticleSystemEntity("particles/explosionSparks");
            _hepatitisExplosionParticles = new ParticleSystemEntity("particles/hepatitisExplosion");
            _bloodCellExplosionParticles = new ParticleSystemEntity("particles/explosionSparks");
            _powerUpFireworksParticles = new ParticleSystemEntity("particles/powerUpFireworks");

            // Registering names lets other code find these shared particle systems through
            // EntityNames instead of holding references to this class.
            _energyParticles.RegisterName(EntityNames.EnergyParticles);
            _jellyfishTailParticles.RegisterName(EntityNames.JellyfishTailParticles);
            _energyPickedUpParticles.RegisterName(EntityNames.EnergyPickedUpParticles);
            _jellyfishExplosionParticles.RegisterName(EntityNames.JellyfishExplosionParticles);
            _hepatitisExplosionParticles.RegisterName(EntityNames.HepatitisExplosionParticles);
            _bloodCellExplosionParticles.RegisterName(EntityNames.BloodCellExplosionParticles);
            _powerUpFireworksParticles.RegisterName(EntityNames.PowerUpFireworksParticles);

            _nucleus = new Nucleus.Entities.Nucleus();
            _petriDishForeground = new PetriDishForeground();
            _gameState.Nucleus = _nucleus;

            _activeEntities = new List<IEntity>();

            _radar = new Radar();

            _globalSettings = _gameState.Settings.GetSettings<GlobalSettings>("Global");
            // The player-reset action waits PlayerResetTime from the "Global" settings;
            // ShipDestroyed starts it and ResetPlayer stops it.
            _resetPlayerAction = new ScheduledAction(_globalSettings.PlayerResetTime.Value, ResetPlayer, false);
            _powerUpDropManager = new PowerUpDropManager();

            _petriDishBackgroundScene = new PetriDishBackgroundScene(_petriDishBackground);
            _fluidSimulatorScene = new FluidSimulatorScene(_fluidSimulator, waterRenderer);
            _entityScene = new EntitiesScene(_weapon);
            _lightShaftsScene = new LightShaftsScene();
            _gameUiScene = new GameUiScene();
            _compositeScene = new CompositeScene();

            //setup scene compositing
            _fluidSimulatorScene.AddInputTexture(_petriDishBackgroundScene.OutputTargetHandle.Value);

            var background = new Material
            {
                TextureHandle = _fluidSimulatorScene.OutputTargetHandle.Value
            };

            var entities = new Material
            {
                TextureHandle = _entityScene.OutputTargetHandle.Value,
                BlendStateHandle = 0
            };

            var lightShafts = new Material
            {
                TextureHandle = _lightShaftsScene.OutputTargetHandle.Value,
                BlendStateHandle = 1
            };

            var gui = new Material
            {
                TextureHandle = _gameUiScene.OutputTargetHandle.Value,
                BlendStateHandle = 1
            };

            // Layers are added in order 0 to 3: the fluid-distorted background, then entities with
            // blend state 0, then light shafts and UI with blend state 1.
            _compositeScene.AddSceneTexture(background, 0u);
            _compositeScene.AddSceneTexture(entities, 1u);
            _compositeScene.AddSceneTexture(lightShafts, 2u);
            _compositeScene.AddSceneTexture(gui, 3u);

            // Each of these handlers stays subscribed until Shutdown calls UnsubscribeAll, except
            // ChangeGameState, which removes itself on first use.
            EventManager.Subscribe<SpawnEntityEvent>(SpawnEntity);
            EventManager.Subscribe<BacteriaSpawnedEvent>(BacteriaSpawned);
            EventManager.Subscribe<BacteriaKilledEvent>(BacteriaKilled);
            EventManager.Subscribe<BacteriaShotEvent>(BacteriaShot);
            EventManager.Subscribe<LevelCompleteEvent>(LevelComplete);
            EventManager.Subscribe<ChangeGameStateEvent>(ChangeGameState);
            EventManager.Subscribe<ShipDestroyedEvent>(ShipDestroyed);
            EventManager.Subscribe<NucleusDiedEvent>(NucleusDied);
            EventManager.Subscribe<ResetGameEvent>(ResetGame);
            EventManager.Subscribe<WaveBeginningEvent>(WaveBeginning);
            EventManager.Subscribe<WaveDestroyedEvent>(WaveDestroyed);
        }

        /// <summary>
        /// Starts the nucleus death sequence only from Playing, so a second NucleusDiedEvent or one
        /// arriving during game over is ignored.
        /// </summary>
        private void NucleusDied(IEvent obj)
        {
            if (_gameWorldState != GameWorldState.Playing)
            {
                return;
            }

            _nucleusBeginDeathSequenceTime = (int)_totalElapsedGameTime;

            // From here Update pans the camera from the ship to the world centre before the
            // nucleus explodes.
            SetState(GameWorldState.ShowNucleusExplosion);
        }

        public bool IsTutorial
        {
            get { return _isTutorial; }
        }

        public Song[] Songs
        {
            get; set;
        }

        private int _currentSong;

        /// <summary>
        /// Rebuilds the session from scratch: clears entities and the collision grid, sets 3 lives
        /// and 3 mines, resets the score, respawns the fixed entities and starts a random song.
        /// </summary>
        public void Initialize()
        {
            // Next(0, Length) picks an index from 0 to Length - 1; Songs must hold at least one
            // song, or the Play call below fails on index 0.
            _currentSong = GlobalState.Random.Next(0, Songs.Length);
            
            _activeEntities.Clear();
            _collisionGrid.Reset();
            _gameState.Lives = 3;
            _gameState.MineCount = 3;
            GameState.Instance.ScoreManager.Reset();

            // (2400, 2000) is 400 units to the right of the world centre, at the same height as
            // the nucleus's centre point.
            _ship.Position = new Vector2(2400, WorldRadius);
            // The ship is positioned first, then Initialize, Reset and Spawn run in that order;
            // the nucleus is reset before either of them spawns.
            _ship.Initialize();
            _ship.Reset();
            _nucleus.Reset();
            _ship.Spawn();
            _nucleus.Spawn();

            _petriDishForeground.Spawn();
            _petriDishBackground.Spawn();

            _energyParticles.Spawn();
            _energyPickedUpParticles.Spawn();
            _jellyfishTailParticles.Spawn();
            _jellyfishExplosionParticles.Spawn();
            _hepatitisExplosionParticles.Spawn();
            _bloodCellExplosionParticles.Spawn();
            _powerUpFireworksParticles.Spawn();

            _activeEntities.Add(_ship);
            _activeEntities.Add(_nucleus);
            _activeEntities.Add(_petriDishForeground);
            _activeEntities.Add(_petriDishBackground);
            _activeEntities.Add(_radar);
            _activeEntities.Add(_energyParticles);
            _activeEntities.Add(_energyPickedUpParticles);
            _activeEntities.Add(_jellyfishTailParticles);
            _activeEntities.Add(_jellyfishExplosionParticles);
            _activeEntities.Add(_hepatitisExplosionParticles);
            _activeEntities.Add(_bloodCellExplosionParticles);
            _activeEntities.Add(_powerUpFireworksParticles);
            // A new shared mine particle system is made on every Initialize; ResetGame marks the
            // previous one dead and releases it first.
            var sharedParticles = new MinesSharedParticleSystem();
            _activeEntities.Add(sharedParticles);

            // Only the nucleus and ship are placed in the grid here; other collidables join
            // through SpawnEntity or InsertCollidableEntity.
            _collisionGrid.AddObject(_nucleus);
            _collisionGrid.AddObject(_ship);

            // Reseting has no case in Update, so until StartGame or a ChangeGameStateEvent sets
            // another state only steering, particles, fluid and UI advance.
            _gameWorldState = GameWorldState.Reseting;
            SpawnFirstWave();

            MediaPlayer.Stop();
            MediaPlayer.Volume = 1.0f;
            MediaPlayer.Play(Songs[_currentSong]);
        }

        /// <summary>
        /// Marks every active entity dead and runs RemoveDeadEntities so each one is deactivated,
        /// released and taken out of the grid before Initialize rebuilds the list.
        /// </summary>
        private void ResetGame(IEvent obj)
        {
            foreach (var entity in _activeEntities)
            {
                entity.Dead = true;
            }

            RemoveDeadEntities();

            // The radar is reset after its release because Reset sets Dead back to false, letting
            // Initialize reuse the same radar instance.
            _radar.Reset();
            _weapon.Reset();

            Initialize();
            
            // Set after Initialize because Initialize leaves the state at Reseting; the level is
            // reset only after Initialize has already called SpawnFirstWave.
            SetState(GameWorldState.Playing);
            _level.Reset();

            _activeBacteriaCount = 0;
        }

        /// <summary>
        /// Returns true only when the call moves the world from Playing to Complete; in any other
        /// state it changes nothing.
        /// </summary>
        public bool GameCompleted()
        {
            if (_gameWorldState != GameWorldState.Playing)
            {
                return false;
            }

            SetState(GameWorldState.Complete);
            return true;
        }

        /// <summary>
        /// Allowed from Playing or the nucleus explosion, so dying while the nucleus sequence runs
        /// still ends the game; the collision grid is switched off so nothing else collides.
        /// </summary>
        public bool GameOver()
        {
            if (_gameWorldState != GameWorldState.Playing && _gameWorldState != GameWorldState.ShowNucleusExplosion)
            {
                return false;
            }

            SetState(GameWorldState.GameOver);
            _collisionGrid.Active = false;
            return true;
        }

        /// <summary>
        /// Records a score only when a gamer is signed in at the active player index; otherwise it
        /// returns without storing anything.
        /// </summary>
        public void AddScoreToHighscoreTable()
        {
            if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers.Count == 0 || Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[GameContext.Current.ActivePlayerIndex] == null)
            {
                return;
            }

            var gamertag = Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[GameContext.Current.ActivePlayerIndex].Gamertag;
            var highscore = new Highscores2.Highscore(gamertag, GameState.Instance.ScoreManager.Score);
            // The statistic is the 1-based wave number, so a CurrentWaveIndex of 4 is stored as 5.
            highscore.Statistic = _level.CurrentWaveIndex + 1;
            
            _highScores.AddHighscore(highscore, false);
        }

        /// <summary>
        /// Tutorials get no wave banner; in other games the banner sprite name follows the 1-based
        /// wave number, so wave index 0 loads "sprites/waves/wave1".
        /// </summary>
        private void WaveBeginning(IEvent obj)
        {
            if(_isTutorial)
            {
                return;
            }
            var waveAssetName = "wave" + (_level.CurrentWaveIndex + 1);
            var waveIntroText = Entity<WaveIntroText>.New();
            waveIntroText.Sprite = Engine.Instance.LoadContent<Sprite>("sprites/waves/" + waveAssetName);

            // The banner goes through a SpawnEntityEvent so SpawnEntity registers and spawns it
            // like any other entity.
            var spawn = EventBase<SpawnEntityEvent>.New();
            spawn.Entity = waveIntroText;
            EventManager.RaiseEvent(spawn);
        }

        private void WaveDestroyed(IEvent obj)
        {
            _level.NextWave();
        }

        /// <summary>
        /// After this, Update and Draw return at once because _hasShutdown is set; entities are
        /// deactivated but stay in the list and are not released.
        /// </summary>
        public void Shutdown()
        {
            EventManager.UnsubscribeAll(this);
            _weapon.Deactivate();

            // The steering manager is shut down before it is disposed, and both happen before the
            // entities are deactivated.
            GameContext.Current.SteeringManager.Shutdown();
            GameContext.Current.SteeringManager.Dispose();
            foreach (var entity in _activeEntities)
            {
                entity.Deactivate();
            }

            _hasShutdown = true;
        }

        public void RemoveEntity(IEntity entity)
        {
            _activeEntities.Remove(entity);
        }

        public void SpawnFirstWave()
        {
            _level.SpawnFirstWave();
        }

        /// <summary>
        /// Saves the current state so ResumeGame can return to it, and flips _isPaused, which makes
        /// Update skip everything.
        /// </summary>
        public void PauseGame()
        {
            _stateBeforePausing = _gameWorldState;
            SetState(GameWorldState.Paused);

            _isPaused = !_isPaused;
        }

        /// <summary>
        /// Clears the pause flag unconditionally and restores the state saved by PauseGame.
        /// </summary>
        public void ResumeGame()
        {
            _isPaused = false;
            SetState(_stateBeforePausing);
        }

        public void StartGame()
        {
            SetState(GameWorldState.Playing);
        }

        /// <summary>
        /// Unsubscribes itself before acting, so only the first ChangeGameStateEvent after
        /// construction changes the state.
        /// </summary>
        private void ChangeGameState(IEvent obj)
        {
            EventManager.Unsubscribe<ChangeGameStateEvent>(ChangeGameState);
            SetState(((ChangeGameStateEvent)obj).TargetState);
        }

        private void SetState(GameWorldState targetState)
        {
            _gameWorldState = targetState;
            GameState.Instance.GameWorldState = _gameWorldState;
        }

        private void LevelComplete(IEvent obj)
        {
        }

        /// <summary>
        /// Collidable entities are added to the grid before Spawn is called, then the entity joins
        /// the active list so it updates from the next frame.
        /// </summary>
        private void SpawnEntity(IEvent evt)
        {
            var entity = ((SpawnEntityEvent)evt).Entity;
            if (entity.Collidable)
            {
                _collisionGrid.AddObject(entity as ICollidable);
            }
            entity.Spawn();
            _activeEntities.Add(entity);
        }

        private void BacteriaSpawned(IEvent obj)
        {
            _activeBacteriaCount++;
        }

        /// <summary>
        /// Raises WaveDestroyedEvent only when the level has stopped spawning this wave and the
        /// live count has just reached 0; the killed bacterium's position is passed on as the last
        /// entity position.
        /// </summary>
        private void BacteriaKilled(IEvent evt)
        {
            _activeBacteriaCount--;
            if(!_level.HasCurrentWaveFinishedSpawning() 
                || _activeBacteriaCount != 0)
            {
                return;
            }
            var destroyed = EventBase<WaveDestroyedEvent>.New();
            destroyed.LastEntityPosition = ((BacteriaKilledEvent)evt).Entity.Position;
            EventManager.RaiseEvent(destroyed);
            
        }

        /// <summary>
        /// Each shot bacterium drops an Energy pickup at its position worth its ManaAmount, drawing
        /// with the shared energy and pick-up particle systems.
        /// </summary>
        private void BacteriaShot(IEvent evt)
        {
            var bacteria = ((BacteriaShotEvent)evt).Bacteria;
            var energy = Entity<Energy>.New();
            energy.Amount = bacteria.ManaAmount;
            energy.Particles = _energyParticles.ParticleSystem;
            energy.PickedUpParticles = _energyPickedUpParticles.ParticleSystem;
            energy.Position = bacteria.Position;
            var spawn = EventBase<SpawnEntityEvent>.New();
            spawn.Entity = energy;
            EventManager.RaiseEvent(spawn);
        }

        /// <summary>
        /// Adds the separated worm piece to the active list and subscribes this handler to that
        /// piece too, so pieces split off it are added the same way.
        /// </summary>
        private void WormSeperated(object sender, WormSeperatedEventArgs e)
        {
            _activeEntities.Add(e.WormBacteria);

            e.WormBacteria.WormSeperated += WormSeperated;
        }

        /// <summary>
        /// Game over is raised only when lives drop to exactly 0, yet the reset timer still starts
        /// in every case.
        /// </summary>
        private void ShipDestroyed(IEvent evt)
        {
            GameState.Instance.Lives -= 1;
            if (GameState.Instance.Lives == 0)
            {
                EventManager.RaiseEvent(EventBase<GameOverEvent>.New());
            }

            // The scheduled action calls ResetPlayer once PlayerResetTime has passed;
            // ScheduledActionManager is updated only in Playing, so the timer advances only in
            // that state.
            _resetPlayerAction.Start();
        }

        /// <summary>
        /// Stops the action after resetting the ship so it does not fire again.
        /// </summary>
        private void ResetPlayer()
        {
            _ship.Reset();
            _resetPlayerAction.Stop();
        }

        /// <summary>
        /// Unlike SpawnEntity, this adds to the grid without checking Collidable and does not call
        /// Spawn.
        /// </summary>
        public void InsertCollidableEntity(IEntity entity)
        {
            _collisionGrid.AddObject(entity as ICollidable);
            InsertEntity(entity);
        }

        public void InsertEntity(IEntity entity)
        {
            _activeEntities.Add(entity);
        }

        public void Update(GameTime gameTime)
        {
            if (_hasShutdown)
            {
                return;
            }

            if (_isPaused)
            {
                return;
            }

            // ElapsedGameTime is read in milliseconds, the same unit as
            // _nucleusBeginDeathSequenceTime.
            _totalElapsedGameTime += gameTime.ElapsedGameTime.TotalMilliseconds;

            // Steering is synchronized before it is updated; these systems and the UI advance in
            // every state, including Reseting and Paused.
            GameContext.Current.SteeringManager.Synchronize();
            GameContext.Current.SteeringManager.Update();
            GameContext.Current.ParticleSystemManager.Update(gameTime);
            _fluidSimulator.Update();
            _gameUiScene.Update();

            // Restarts the same song whenever playback stops, so one song loops for the whole
            // session.
            if (MediaPlayer.State == MediaState.Stopped)
            {
                MediaPlayer.Play(Songs[_currentSong]);
            }

            switch (_gameWorldState)
            {
                // Only Playing advances the level, weapon, collision grid and scheduled actions;
                // the other states update entities and at most remove dead ones.
                case GameWorldState.Playing:
                    _level.Update();
                    _weapon.Update();
                    UpdateEntities();
                    RemoveDeadEntities();
                    _collisionGrid.Update();
                    _gameState.ScheduledActionManager.Update();
                    break;
                case GameWorldState.GameOver:
                    UpdateEntities();
                    RemoveDeadEntities();
                    break;
                case GameWorldState.Menu:
                    UpdateEntities();
                    break;
                case GameWorldState.Editing:
                    UpdateEntities();
                    break;
                case GameWorldState.ShowNucleusExplosion:
                    UpdateEntities();
                    RemoveDeadEntities();
                    if (!_nucleus.HasStartedExploding)
                    {
                        // Seconds since the death sequence began; SmoothStep clamps its amount to
                        // 0..1, so at 0.5 s the camera is halfway and from 1 s on it sits on the
                        // world centre.
                        var time = (_totalElapsedGameTime - _nucleusBeginDeathSequenceTime)/1000.0;
                        var from = _ship.Position;
                        var to = _gameState.World.WorldCenter;
                        var camPos = Vector2.SmoothStep(from, to, (float)time);

                        // The translation puts camPos at the screen centre: each axis is -camPos
                        // times zoom plus half the screen size.
                        _camera.SetTranslation(Matrix.CreateTranslation((float)(-camPos.X * _camera.Zoom) + Engine.Instance.GetScreenWidth() / 2, (float)(-camPos.Y * _camera.Zoom) + Engine.Instance.GetScreenHeight() / 2, 0));

                        // The water texture offset follows the same camera point so the fluid
                        // layer pans with the view.
                        _gameState.WaterSimulatorTextureOffset = new Vector2(camPos.X, camPos.Y);
                    }

                    // The explosion starts once the camera position equals exactly the translation
                    // that centres WorldCenter, and only if the nucleus has not started exploding,
                    // so game over is raised at most once from this branch.
                    if (_camera.Position == new Vector2((float)(-_gameState.World.WorldCenter.X * _camera.Zoom + Engine.Instance.GetScreenWidth() / 2), (float)(-_gameState.World.WorldCenter.Y * _camera.Zoom + Engine.Instance.GetScreenHeight() / 2)) &&
                        !_nucleus.HasStartedExploding)
                    {
                        _nucleus.Explode();

                        EventManager.RaiseEvent(EventBase<GameOverEvent>.New());
                    }
                    break;
                case GameWorldState.Complete:
                    UpdateEntities();
                    RemoveDeadEntities();
                    break;
            }
        }

        /// <summary>
        /// Walks from the end so removing an entity does not shift the indices still to be visited;
        /// each dead entity leaves the grid before it is deactivated and then released.
        /// </summary>
        private void RemoveDeadEntities()
        {
            var count = _activeEntities.Count;
            for (var index = count - 1; index >= 0; index--)
            {
                var entity = _activeEntities[index];
                if (entity.Dead)
                {
                    _activeEntities.Remove(entity);
                    if (entity.Collidable)
                    {
                        _collisionGrid.RemoveObject((ICollidable)entity);
                    }
                    entity.Deactivate();
                    entity.Release();
                }
            }
        }

        /// <summary>
        /// Runs backwards over the count taken at the start, so entities appended during this pass,
        /// such as ones spawned by events, first update on the next frame.
        /// </summary>
        private void UpdateEntities()
        {
            var count = _activeEntities.Count;
            for (var index = count - 1; index >= 0; index--)
            {
                var entity = _activeEntities[index];
                entity.Update();
            }
        }

        public void Draw(GameTime gameTime)
        {
            if (_hasShutdown)
            {
                return;
            }
            
            // The frame counter counts draws, not updates, so it keeps rising while the game is
            // paused.
            _gameState.FrameCounter++;
            _petriDishBackgroundScene.Draw();
            
            _fluidSimulatorScene.Draw();
            
            _entityScene.Draw();
            
            _lightShaftsScene.Draw();

            _gameUiScene.Draw();

            // The composite scene blends the four scene outputs drawn above; bloom then reads the
            // composite's output target.
            _compositeScene.Draw();

            _bloomEffect.Draw(_compositeScene.OutputTargetHandle.Value);
        }

        private static void DrawDebugCollisionInfo(ProxyNode head)
        {
        }
    }

    /// <summary>
    /// Holds scheduled actions and, on each Update, calls Execute on every action that has been
    /// started.
    /// </summary>
    public class ScheduledActionManager
    {
        private List<ScheduledAction> _actions;

        public ScheduledActionManager()
        {
            _actions = new List<ScheduledAction>();
        }

        public void AddAction(ScheduledAction action)
        {
            _actions.Add(action);
        }

        public void RemoveAction(ScheduledAction action)
        {
            _actions.Remove(action);
        }

        public void Update()
        {
            int count = _actions.Count;
            // Walks from the end so that, if an action is removed during Execute, the remaining
            // actions are still visited.
            for (int index = count - 1; index >= 0; index--)
            {
                if (_actions[index].HasStarted)
                {
                    _actions[index].Execute();
                }
            }
        }
    }

    /// <summary>
    /// Tracks live bacteria through spawn and kill events and each frame builds one fading radar
    /// segment per bacterium, drawn at the player's position.
    /// </summary>
    public class Radar : Entity<Radar>
    {
        private readonly List<RadarSegment> _radarSegments;
        private readonly LinkedList<IEntity> _trackedEntities;
        private readonly Sprite _sprite;

        public Radar()
        {
            EventManager.Subscribe<BacteriaSpawnedEvent>(BacteriaCreated);
            EventManager.Subscribe<BacteriaKilledEvent>(BacteriaKilled);
            // Subscriptions and the entity-layer registration happen once per Radar; GameWorld
            // keeps one instance and revives it with Reset.
            _sprite = Engine.Instance.LoadContent<Sprite>("Sprites\\RadarSegment").Clone(false);
            _radarSegments = new List<RadarSegment>();
            _trackedEntities = new LinkedList<IEntity>();

            GameState.Instance.RenderLayers.EntityLayer.Add(this);
        }

        private void BacteriaKilled(IEvent obj)
        {
            var entity = ((BacteriaKilledEvent)obj).Entity;
            _trackedEntities.Remove(entity);
        }

        private void BacteriaCreated(IEvent obj)
        {
            // New bacteria go to the front; BacteriaKilled removes the first matching node.
            _trackedEntities.AddFirst(((BacteriaSpawnedEvent)obj).Entity);
        }

        /// <summary>
        /// Segments are rebuilt from scratch each frame from the current ship and bacterium
        /// positions.
        /// </summary>
        public override void Update()
        {
            _radarSegments.Clear();
            foreach (var trackedEntity in _trackedEntities)
            {
                var segment = new RadarSegment
                {
                    TrackedEntity = trackedEntity,
                    AlphaIntensity = CalculateDistanceBasedAlphaIntensity(trackedEntity)
                };
                
                var shipPosition = GameState.Instance.PlayerInfo.Position;

                // The vector runs from the bacterium to the ship; the segment's rotation is its
                // angle from Atan2, less a quarter turn and a further 0.1 radians.
                var targetDirection = shipPosition - trackedEntity.Position;
                targetDirection.Normalize();
                
                segment.Rotation = (float) Math.Atan2( targetDirection.Y, targetDirection.X) - ((float)Math.PI / 2) - 0.1f;
                
                _radarSegments.Add(segment);
            }
        }

        /// <summary>
        /// One sprite is reused for every segment, with its alpha and rotation set before each is
        /// added to the scene at the ship's position.
        /// </summary>
        public override void Draw()
        {
            foreach (var radarSegment in _radarSegments)
            {
                var color = _sprite.Color;
                color.A = radarSegment.AlphaIntensity;
                _sprite.Color = color;

                _sprite.Rotation = radarSegment.Rotation;

                Engine.Instance.AddSpriteToScene(GameState.Instance.PlayerInfo.Position, _sprite);
            }
        }

        /// <summary>
        /// Clearing both lists and setting Dead to false readies the radar for reuse after
        /// ResetGame has released it.
        /// </summary>
        public void Reset()
        {
            _trackedEntities.Clear();
            _radarSegments.Clear();
            Dead = false;
        }

        /// <summary>
        /// Subtracts half the screen width from the distance, clamps the result to 0..1000 and
        /// scales it to 0..255; with a 1280-wide screen, a distance of 1140 gives 500 and alpha
        /// 127, any distance up to 640 gives 0 and anything beyond 1640 gives 255.
        /// </summary>
        private static byte CalculateDistanceBasedAlphaIntensity(IEntity trackedEntity)
        {
            var distance = Vector2.Distance(GameState.Instance.PlayerInfo.Position, trackedEntity.Position);
            distance = MathHelper.Clamp(distance - (Engine.Instance.GetScreenWidth() / 2), 0, 1000);
            return (byte) ((distance / 1000.0f) * 255.0f);
        }
    }

    /// <summary>
    /// Per-frame data for drawing one radar segment: the tracked entity, its alpha and the sprite
    /// rotation.
    /// </summary>
    public struct RadarSegment
    {
        public IEntity TrackedEntity { get; set; }
        public  byte AlphaIntensity { get; set; }
        public float Rotation { get; set; }
    }
}
