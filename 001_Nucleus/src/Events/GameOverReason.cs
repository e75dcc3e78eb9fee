/*
 * Why a game ended: the nucleus died, or the player ran out of lives.
 */
namespace Nucleus.Events
{
    public enum GameOverReason
    {
        NucleusDied,
        PlayerOutOfLives
    }
}
