/*
 * Token that takes one item's new position and gathers neighbors within a radius of a center into
 * a list passed by ref.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PelraFen.Steering
{
    public interface ITokenForProximityDatabase<TContentType>
    {
        void UpdateForNewPosition(Vector2 position);

        void FindNeighbors(Vector2 center, float radius, ref List<TContentType> results);
    }
}
