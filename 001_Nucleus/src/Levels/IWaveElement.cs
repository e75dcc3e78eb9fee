using PelraFen;
using PelraFen.Entities;
using PelraFen.Physics;
using Nucleus.Entities;
using Nucleus.Events;

namespace Nucleus.Levels
{
    /// <summary>
    ///     A single wave element - represents a single kind of entity to be spawned.
    /// </summary>
    public interface IWaveElement
    {
        int StartTime { get; set; }

        void Initialize();

        bool ShouldSpawnEntity();

        IEntity SpawnNextEntity();

        bool HasFinishedSpawning();

        /// <summary>
        ///     Resets this wave element back to its initial state
        /// </summary>
        void Reset();

        void Start(int startTime);
    }
}
