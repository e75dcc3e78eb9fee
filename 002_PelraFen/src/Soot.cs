namespace PelraFen
{
    /// <summary>
    /// Called once from the Engine's static constructor; it has nothing to set up.
    /// </summary>
    public static class Soot
    {
        public static void Init()
        {
        }
    }
}
