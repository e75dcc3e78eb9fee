/*
 * One render command: its type, an item count, an int FrameDataPointer and a SceneDefinition.
 */
using PelraFen.Particles;

namespace PelraFen.Renderer
{
    public struct RenderCommand
    {
        public RenderCommandType Type;

        public int NumItems;

        public int FrameDataPointer;

        public SceneDefinition Scene;
    }
}
