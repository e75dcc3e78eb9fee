namespace Nucleus.Screens
{
    /// <summary>
    /// Define the base screen class that all screens derive from
    /// </summary>
    public abstract class Screen : IScreen
    {
        /// <summary>
        /// The manager that created this screen
        /// </summary>
        public ScreenManager Manager { get; set; }

        /// <summary>
        /// Enable / disable drawing & updating of a specific screen
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// Whether the screen was visible last frame
        /// </summary>
        public bool VisibleLastFrame { get; set; }

        public bool IsLoaded { get; set; }

        /// <summary>
        /// Perform all the resource binding and entity initialisation for a screen
        /// </summary>
        public abstract void LoadContent();

        public virtual void UnloadContent()
        {
            
        }

        /// <summary>
        /// Perform all screen updating
        /// </summary>
        public abstract void Update();

        /// <summary>
        /// Perform all screen drawing
        /// </summary>
        public abstract void Draw();

        public virtual void BecameVisible()
        { }

    }

}
