/*
 * Delegate signature for highscore events, carrying the sender and HighscoreEventArgs.
 */
namespace Highscores2
{
    public delegate void HighscoreEventHandler(object sender, HighscoreEventArgs e);
}
