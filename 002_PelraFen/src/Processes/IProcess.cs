/*
 * Timed process that is initialized and updated with an int time, can be cancelled, and links to
 * another process through Next.
 */
namespace PelraFen.Processes
{
    public interface IProcess
    {
        bool Alive { get; set; }
        IProcess Next { get; set; }

        bool IsDead();
        void Initialize(int time);
        void Update(int time);
        void OnRemoved();
        bool IsInitialized();
        void Cancel();
    }
}
