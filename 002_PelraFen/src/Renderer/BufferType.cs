/*
 * Buffer kinds: Static is 0 and the default, Dynamic is 1.
 */
namespace PelraFen.Renderer
{
    public enum BufferType
    {
        Static = 0,
        Dynamic = 1
    }
}
