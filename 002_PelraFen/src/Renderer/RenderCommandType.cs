/*
 * Render command kinds numbered 0 to 6, including scene begin and end markers.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Renderer
{
    public enum RenderCommandType
    {
        Sprite = 0,

        Text = 1,

        End = 2,

        IndexedVertexBuffer = 3,

        BeginScene = 4,

        EndScene = 5,

        Geometry = 6,
    }
}
