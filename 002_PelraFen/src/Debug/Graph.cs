/*
 * Holds the horizontal and vertical axes of an on-screen debug graph; Axis declares no members.
 */
namespace PelraFen.Debug
{
    /// <summary>
    /// On-screen graph with a horizontal and a vertical axis.
    /// </summary>
    public class OnScreenGraph
    {
        public Axis HorizontalAxis { get; set; }
        public Axis VerticalAxis { get; set; }
    }

    public class Axis
    {
    }
}
