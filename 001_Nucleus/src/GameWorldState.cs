namespace Nucleus
{
    /// <summary>
    ///     This enum describes the current mode of play for the game
    /// </summary>
    public enum GameWorldState
    {
        /// <summary>
        ///     The game is introducing the player to the level
        /// </summary>
        Intro,

        /// <summary>
        ///     The game is currently playing
        /// </summary>
        Playing,

        /// <summary>
        ///     The game is currently paused - this is different from fade
        /// </summary>
        Paused,

        /// <summary>
        ///     The game is deciding whether the player wants to play again
        /// </summary>
        PlayAgain,

        /// <summary>
        ///     The game is currently resetting - performing things like clearing the score
        /// </summary>
        Reseting,

        /// <summary>
        ///     The game is currently being edited from outside - you should only use this when using external level editors or
        ///     whatever
        /// </summary>
        Editing,

        /// <summary>
        ///     The game is currently in a main menu
        /// </summary>
        Menu,

        /// <summary>
        ///     The game is currently showing the explosion of the active nucleus because it has been damaged
        /// </summary>
        ShowNucleusExplosion,

        /// <summary>
        ///     The game is over
        /// </summary>
        GameOver,

        /// <summary>
        ///     The level complete - this is usually only after the last level
        /// </summary>
        Complete
    }
}
