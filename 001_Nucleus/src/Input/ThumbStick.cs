/*
 * Names the left and right thumbsticks for thumbstick vector queries.
 */
using PelraFen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Nucleus.Input
{
    public enum ThumbStick
    {
        Left,

        Right
    }
}
