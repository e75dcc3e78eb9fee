/*
 * Shows loading progress while a level loads, then hands the loaded world to a gameplay screen.
 * LoadingScreen.LoadContent clears what a previous session left behind, loads its own font and
 * sprites, and starts an AsyncLevelLoader on a background thread. Update polls the loader's
 * PercentLoaded and Done; once Done is set, the screen replaces itself with a GameplayScreen built
 * from GameWorld. The loader reports progress in two bands: asset loading up to 80, then entity
 * warm-up from 80 to 100. Done is set last, after the world and songs exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PelraFen;
using PelraFen.Debug;
using PelraFen.Effects;
using PelraFen.Entities;
using PelraFen.Events;
using PelraFen.Renderer;
using PelraFen.Resources;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Nucleus.Config;
using Nucleus.Entities;
using Nucleus.Entities.UI;
using NLog;

namespace Nucleus.Screens
{
	public class LoadingScreen : Screen
	{
		private static readonly Logger Logger = Logging.GetLogger("LoadingScreen");
		private readonly Highscores2.IScoreStorage _highScores;
		private int _spriteFontHandle;
		private AsyncLevelLoader _levelLoader;
		private Vector2 _loadingMessageSize;
		private Sprite _powerOverlayTexture;
		private Matrix _projection;
		private PowerBar _nucleusPowerBar;
		private Color _powerMeterSafeColor = Color.FromNonPremultiplied(43, 124, 211, 255);
		private Sprite _controllerMappings;

		public LoadingScreen(Highscores2.IScoreStorage highScores)
		{
			_highScores = highScores;
		}

		public bool ShowTutorial { get; set; }
		public bool UseCachedData { get; set; }

		public override void LoadContent()
		{
			// Pools, particles, assets and event subscriptions from an earlier session are cleared
			// before anything is loaded. The old assets are unloaded before a fresh content
			// manager is created for this screen's font and sprites.
			PoolManager.ClearPools();
			GameContext.Current.ParticleSystemManager.Clear();
			Engine.Instance.UnloadAssets();
			Engine.Instance.CreateNewContentManager();

			Logger.Info("Loading content for loading screen...");
			EventManager.Reset();
			_projection = Matrix.CreateOrthographicOffCenter(
				0,
				Engine.Instance.GetScreenWidth(),
				Engine.Instance.GetScreenHeight(),
				0,
				0,
				1);

			_spriteFontHandle = Engine.Instance.CreateSpriteFontFromFile(@"fonts\Neuropolitical_18");

			_loadingMessageSize = Engine.Instance.MeasureText("Loading 10%", _spriteFontHandle);
			_powerOverlayTexture = Engine.Instance.LoadContent<Sprite>("sprites/powerOverlay");
			_controllerMappings = Engine.Instance.LoadContent<Sprite>("sprites/screens/ControllerButtonMappings");

			_nucleusPowerBar = new PowerBar();
			_nucleusPowerBar.SetTargetHealth(0f);
			_nucleusPowerBar.Color = _powerMeterSafeColor;

			_levelLoader = new AsyncLevelLoader { HighScores = _highScores };
			_levelLoader.BeginLoad(true, ShowTutorial, UseCachedData);
			Visible = true;
			IsLoaded = true;
		}

		public override void Update()
		{
			_nucleusPowerBar.Update();
			// PercentLoaded runs from 0 to 100, so the bar target runs from 0 to 400; 50% gives
			// 200.
			_nucleusPowerBar.SetTargetHealth(_levelLoader.PercentLoaded * 4);
			_nucleusPowerBar.Color = _powerMeterSafeColor;

			if (_levelLoader.Done)
			{
				Logger.Info("Loading complete");
				Manager.RemoveScreen(this);
				Manager.AttachScreen(new GameplayScreen(_levelLoader.GameWorld, _highScores));
				GC.Collect();
			}
		}

		public override void Draw()
		{
			Engine.Instance.BeginScene();
			Engine.Instance.AddStringToScene("Loading..." + _levelLoader.PercentLoaded + "%", new Vector2(1000, 600),
			                                Color.White, _spriteFontHandle);
			Engine.Instance.AddSpriteToScene(new Vector2(332, 168), _controllerMappings);

			Engine.Instance.RenderScene(new SceneDefinition
			{
				ClearScreen = true,
				ClearColor = Color.Transparent,
				UseRenderTarget = false,
				Transform = _projection
			});
		}
	}

	public class AsyncLevelLoader
	{
		private static Logger _logger = Logging.GetLogger("AsyncLevelLoader");
		private bool _loadTutorial;
		private bool _useCachedData;

		public bool Done { get; set; }
		public GameWorld GameWorld { get; set; }
		public int PercentLoaded { get; set; }
		public Highscores2.IScoreStorage HighScores { get; set; }

		public void BeginLoad(bool spawnThread, bool showTutorial, bool useCachedData)
		{
			_loadTutorial = showTutorial;
			_useCachedData = useCachedData;
			// With spawnThread, Load runs on a new thread and this method returns at once.
			// Otherwise Load runs here, and Done is already true on return.
			if (spawnThread)
			{
				var loadingThread = new Thread(Load);
				loadingThread.Start();
			}
			else
			{
				Load();
			}
		}

		private void Load()
		{
			new GameMedia().Load();

			List<string> files = Engine.Instance.LoadContent<List<string>>("manifest");
			// Keeps only manifest entries with no file extension, for example "Sprites/ship" but
			// not "Sprites/ship.png".
			IEnumerable<string> filteredFiles = files.Where(m => !Path.HasExtension(m));

			// With cached data, both the asset load and the warm-up are skipped, so PercentLoaded
			// is never advanced before Done.
			if (!_useCachedData)
			{
				LoadContent(filteredFiles.ToList());
			}

			GameContext.Current.SteeringManager = new PelraFen.Steering.SteeringManager();

			var settings = new Settings();
			settings.LoadConfig("settings.config");

			GameWorld = new GameWorld(settings, _loadTutorial, HighScores);

			if (!_useCachedData)
			{
				WarmPools();
			}

			GameWorld.Songs = new[]
			{
				Engine.Instance.LoadContent<Song>("music/song2"),
				Engine.Instance.LoadContent<Song>("music/song1"),
			};
			// Done is set only after GameWorld and Songs are assigned, because the screen builds
			// its gameplay screen from GameWorld as soon as it sees Done.
			Done = true;

			_logger.Debug("Finished loading content");
		}

		/// <summary>
		/// Creates 30 of each of eight entity types and one each of four more, then releases them
		/// all, so that this creation work happens during loading. Progress moves from 80 to 100
		/// along the way.
		/// </summary>
		private void WarmPools()
		{
			var list = new List<PelraFen.Entities.IEntity>();
			for (int i = 0; i < 30; ++i)
			{
				list.Add(Entity<BloodCell>.New());
				list.Add(Entity<Jellyfish>.New());
				list.Add(Entity<Hepatitis>.New());
				list.Add(Entity<StarDude>.New());
				list.Add(Entity<ArmouredCarrier>.New());
				list.Add(Entity<TheBlob>.New());
				list.Add(Entity<Energy>.New());
				list.Add(Entity<Light>.New());
				// For example, i = 15 gives 85, and the last pass gives 80 + 29/30 × 10, truncated
				// to 89.
				PercentLoaded = (int)(80 + ((float)i / 30.0f) * 10.0f);
			}

			list.Add(Entity<WaveIntroText>.New());
			PercentLoaded = 90;
			list.Add(Entity<Mine>.New());
			PercentLoaded = 92;
			list.Add(Entity<SpikeyBeamBall>.New());
			PercentLoaded = 94;
			list.Add(Entity<CaptureBossManager>.New());
			PercentLoaded = 96;

			foreach (var entity in list)
			{
				entity.Release();
			}
			PercentLoaded = 100;
		}

		private void LoadContent(List<string> files)
		{
			Engine engine = Engine.Instance;
			int percent = 0;
			foreach (var file in files)
			{
				// The folder is the first path segment, split on / or \, so "Sprites\ship" gives
				// "Sprites". Any path containing "spritesheet" is skipped without being counted.
				var folder = file.Split("/\\".ToCharArray())[0];
				if (file.Contains("spritesheet"))
				{
					continue;
				}
				// Folder names match case-sensitively. Entries in other folders are counted for
				// progress but not loaded.
				switch (folder)
				{
					case "Materials":
						engine.LoadContent<Material>(file);
						break;
					case "Sprites":
						engine.LoadContent<Sprite>(file);
						break;
					case "Particles":
						engine.LoadContent<PelraFen.Particles.ParticleSystem>(file);
						break;
				}
				++percent;
				// Scales the share of files handled into the range 0 to 80; 50 of 200 files gives
				// 20.
				PercentLoaded = (int)(((float)percent / files.Count) * 80.0f);
			}
		}
	}
}
