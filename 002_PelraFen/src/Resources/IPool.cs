namespace PelraFen.Resources
{
    /// <summary>
    /// Pooled resource.
    /// </summary>
    public interface IPool
    {
        void Clear();
    }
}
