namespace PelraFen.Debug
{
    /// <summary>
    /// The frame profiler that GameContext can hold; nothing sets or reads one.
    /// </summary>
    public class TimeRuler
    {
    }
}
