/*
 * Text to draw: a sprite font handle, position, color and string.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Renderer
{
    public struct StringInfo
    {
        public int SpriteFontHandle;

		public Vector2 Position;

		public Color Color;

		public string Text;
    }
}
