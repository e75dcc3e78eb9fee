/*
 * Base class for screens: every hook is an empty virtual for subclasses to override, ScreenManager
 * and ControllingPlayer are set from outside, and only subclasses can change ScreenState.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.ScreenManagement
{
    public abstract class GameScreen
    {
        public PlayerIndex? ControllingPlayer { get; set; }

        public ScreenManager ScreenManager { get; set; }

        public bool IsExiting { get; set; }

        public ScreenState ScreenState { get; protected set; }

        public virtual void LoadContent()
        {
        }

        public virtual void UnloadContent()
        {
        }

        public virtual void Update(int elapsedTime)
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }
    }
}
