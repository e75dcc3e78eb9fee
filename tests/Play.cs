using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Nucleus;
using Nucleus.Screens;

namespace Tests
{
    /// <summary>
    /// Runs the one NucleusGame of the test run frame by frame, as Program starts it, and presses keys on the keyboard
    /// that MonoGame reads. The game only updates while active, so each frame marks it active first, as focus does.
    /// Everything that touches graphics runs on the one graphics thread.
    /// </summary>
    public static class Play
    {
        private static readonly MethodInfo SetKeys =
            typeof(Keyboard).GetMethod("SetKeys", BindingFlags.Static | BindingFlags.NonPublic);
        private static readonly FieldInfo Platform = typeof(Game).GetField("Platform", BindingFlags.Instance | BindingFlags.NonPublic);
        // what SdlGamePlatform's run loop does each turn: run the GL work other threads (the level loader) queued
        private static readonly MethodInfo RunQueuedGraphicsWork =
            typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        private static readonly FieldInfo ScreenManagerField =
            typeof(NucleusGame).GetField("_screenManager", BindingFlags.Instance | BindingFlags.NonPublic);

        private static readonly FieldInfo GameWorldField =
            typeof(GameplayScreen).GetField("_gameWorld", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly FieldInfo ActiveEntitiesField =
            typeof(GameWorld).GetField("_activeEntities", BindingFlags.Instance | BindingFlags.NonPublic);

        private static readonly FieldInfo LevelField =
            typeof(GameWorld).GetField("_level", BindingFlags.Instance | BindingFlags.NonPublic);

        private static readonly FieldInfo HighScoresField =
            typeof(NucleusGame).GetField("_highScores", BindingFlags.Instance | BindingFlags.NonPublic);

        private static NucleusGame _game;

        public static bool Exited { get; private set; }

        public static NucleusGame Game
        {
            get
            {
                if (_game == null)
                {
                    // the run's high scores are kept in a folder of their own
                    Microsoft.Xna.Framework.Storage.StorageDevice.RootFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "nucleus-tests-" + Guid.NewGuid().ToString("N"));
                    GraphicsThread.Invoke(() => _game = new NucleusGame());
                    _game.Exiting += (sender, args) => Exited = true;
                }
                return _game;
            }
        }

        public static ScreenManager Screens
        {
            get { return (ScreenManager)ScreenManagerField.GetValue(Game); }
        }

        public static T Screen<T>() where T : class, IScreen
        {
            return Screens == null ? null : Screens.Screens.OfType<T>().FirstOrDefault();
        }

        public static void Frame(params Keys[] keys)
        {
            var game = Game;
            GraphicsThread.Invoke(() =>
            {
                SetKeys.Invoke(null, new object[] { new List<Keys>(keys) });
                var platform = Platform.GetValue(game);
                platform.GetType().GetProperty("IsActive").SetValue(platform, true);
                RunQueuedGraphicsWork.Invoke(null, null);
                game.RunOneFrame();
            });
        }

        public static void Press(Keys key)
        {
            Frame(key);
            Frame(key);
            Frame();
            Frame();
        }

        public static void Until(Func<bool> done, int seconds = 30, params Keys[] keys)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("the game did not get there in " + seconds + " s");
                Frame(keys);
            }
        }

        /// <summary>
        /// Until the current wave has put all its bacteria into play, however many have died since.
        /// </summary>
        public static void UntilWaveSpawned()
        {
            Until(() => ((Nucleus.Levels.Level)LevelField.GetValue(World)).HasCurrentWaveFinishedSpawning());
            Frame();
        }

        public static Highscores2.IScoreStorage HighScores
        {
            get { return (Highscores2.IScoreStorage)HighScoresField.GetValue(Game); }
        }

        public static GameWorld World
        {
            get { return (GameWorld)GameWorldField.GetValue(Screen<GameplayScreen>()); }
        }

        public static List<T> Entities<T>()
        {
            return ((List<PelraFen.Entities.IEntity>)ActiveEntitiesField.GetValue(World)).OfType<T>().ToList();
        }

        /// <summary>
        /// From the main menu to the playfield of a new game.
        /// </summary>
        public static GameWorld NewGame()
        {
            ToMainMenu();
            Press(Keys.Enter);
            Until(() => Screen<GameplayScreen>() != null && Screen<GameplayScreen>().IsLoaded, 60);
            Frame();
            return World;
        }

        /// <summary>
        /// From the start, or from play, to the main menu with its items ready.
        /// </summary>
        public static MenuScreen ToMainMenu()
        {
            if (Screen<HighScoreScreen>() != null)
            {
                Until(() => Screen<HighScoreScreen>().VisibleLastFrame);
                Press(Keys.BrowserBack);
            }
            else if (Screen<GameplayScreen>() != null)
            {
                Press(Keys.P);
                Until(() => Screen<PauseScreen>() != null && Screen<PauseScreen>().IsLoaded);
                Press(Keys.Down);
                Press(Keys.Enter);
            }
            if (Screens == null || Screen<SplashScreen>() != null || Screen<PressStartScreen>() != null)
            {
                Until(() => Screen<PressStartScreen>() != null && Screen<PressStartScreen>().IsLoaded);
                Press(Keys.Enter);
            }
            Until(() => Screen<MenuScreen>() != null && Screen<MenuScreen>().IsLoaded);
            return Screen<MenuScreen>();
        }
    }
}
