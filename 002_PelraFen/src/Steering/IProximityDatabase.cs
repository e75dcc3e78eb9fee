/*
 * Proximity store that reports its Count; a token is allocated per parent object and later
 * released.
 */
using Microsoft.Xna.Framework;

namespace PelraFen.Steering
{
    public interface IProximityDatabase<TContentType>
    {
        int Count { get; }

		ITokenForProximityDatabase<TContentType> AllocateToken(TContentType parentObject);

        void ReleaseToken(ITokenForProximityDatabase<TContentType> token);
    }
}
