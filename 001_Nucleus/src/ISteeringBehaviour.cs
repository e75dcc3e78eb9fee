namespace Nucleus
{
    /// <summary>
    ///     The base interface of a steering behaviour
    /// </summary>
    public interface ISteeringBehaviour
    {
        /// <summary>
        ///     Changes the direction that this behaviour is steering in
        /// </summary>
        void ChangeDirection();
    }
}
