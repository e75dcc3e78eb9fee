using Microsoft.Xna.Framework;

namespace Nucleus.Screens
{
    /// <summary>
    ///     A Screen is a single layer that has its own update and draw code and can
    ///     process input separately from the rest of the game.
    /// </summary>
    public interface IScreen
    {
        /// <summary>
        ///     Gets or sets the ScreenManager that this screen belongs to.
        /// </summary>
        ScreenManager Manager { get; set; }

        /// <summary>
        ///     Gets or sets a boolean that indicates if the screen is visible and active.  The screen will
        ///     only receive update and input calls if it is both active and visible.  Other conditions may
        ///     override these calls and the visible property doesn't have to mean the screen is drawn.
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        ///     If true then the screen has been visible in the previous frame.  Usually detao is set
        ///     so the screen was visible at the time that Update() was called but in some cases it might
        ///     not be set.
        /// </summary>
        bool VisibleLastFrame { get; set; }

        /// <summary>
        ///     Returns true when the screen has been loaded and is ready to receive Update and Draw calls.
        /// </summary>
        bool IsLoaded { get; set; }

        /// <summary>
        ///     Called when the screen should load whatever it is going to need.
        /// </summary>
        void LoadContent();

        /// <summary>
        ///     Called when the screen should unload whatever it's has loaded.
        /// </summary>
        void UnloadContent();

        /// <summary>
        ///     Called when the screen becomes visible.  This is only called after the screen has finished
        ///     loading.
        /// </summary>
        void BecameVisible();

        /// <summary>
        ///     This updates the screen and any models or other components it is using.  No drawing
        ///     should happen in this method
        /// </summary>
        void Update();

        /// <summary>
        ///     Setup the graphics device however you want and draw anything that you want on the screen.
        /// </summary>
        void Draw();
    }
}
