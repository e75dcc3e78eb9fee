/*
 * Holds the game's shared run-time state as a lazily created singleton. The first read of Instance
 * creates the object, and each later read returns that same object. Every property is a plain
 * settable slot with no checks or defaults beyond the language's. Other code must therefore assign
 * a property, such as Nucleus, Camera or ScoreManager, before anything reads it.
 */
namespace Nucleus
{
    public class GameState
    {
        static GameState _gameState;
        public static GameState Instance
        {
            get
            {
                if (_gameState == null)
                {
                    _gameState = new GameState();
                }
                return _gameState;
            }
        }
        
        public bool IsTutorial { get; set; }

        public int FrameCounter { get; set; }

        public int Lives { get; set; }

        public int MineCount { get; set; }

        public Nucleus.Entities.Ship PlayerInfo { get; set; }

        public World World { get; set; }

        public Config.Settings Settings { get; set; }

        public ScheduledActionManager ScheduledActionManager { get; set; }

        public Input.IControllerAdapter InputController { get; set; }

        public Nucleus.Entities.Nucleus Nucleus { get; set; }

        public PelraFen.Camera2D Camera { get; set; }

        public bool EditingMode { get; set; }

        public RenderLayers RenderLayers { get; set; }

        public ScoreManager ScoreManager { get; set; }

        public GameWorldState GameWorldState { get; set; }

        public int ActiveBacteria { get; set; }

        public Entities.FluidSimulator Fluid { get; set; }

        public Microsoft.Xna.Framework.Vector2 WaterSimulatorTextureOffset{ get; set; }
    }
}
