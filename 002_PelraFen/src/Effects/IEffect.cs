/*
 * Something updated each frame using XNA's GameTime timing.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Effects
{
    public interface IEffect
    {
        void Update(GameTime gameTime);
    }
}
