/*
 * The render commands of one frame: BeginFrame zeroes CommandCount, each scene appends its
 * commands, and EndFrame writes the End command in the slot after the last one.
 */
namespace PelraFen.Renderer
{
    public class RenderCommandQueue
    {
        private const int MAX_COMMANDS = 1024;

        public RenderCommand[] Commands = new RenderCommand[MAX_COMMANDS];

        public int CommandCount;
    }
}
