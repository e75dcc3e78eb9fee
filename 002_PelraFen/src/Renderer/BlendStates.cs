/*
 * Four blend modes numbered 0 to 3, AlphaBlend being the default.
 */
namespace PelraFen.Renderer
{
    public enum BlendStates
    {
        AlphaBlend = 0,
        Additive = 1,
        NonPremultiplied = 2,
        Opaque = 3,
    }
}
