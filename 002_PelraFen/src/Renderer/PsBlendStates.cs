/*
 * Further blend modes numbered 4 to 9, after BlendStates' 0 to 3.
 */
namespace PelraFen.Renderer
{
    public enum PsBlendStates
    {
        Multiply = 4,
        Screen,
        Darken,
        Lighten,
        LinearDodge,
        LinearBurn,
    }
}
