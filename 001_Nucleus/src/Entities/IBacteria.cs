/*
 * Bacteria contract: mana, points, position, active flag, placement, kill notice.
 */
using Microsoft.Xna.Framework;

namespace Nucleus.Entities
{
    public interface IBacteria
    {
        int ManaAmount { get; }

        Vector2 Position { get; }

        int Points { get; }

        bool IsActive { get; }

        void SetPosition(Vector2 position);

        void Killed();
    }
}
