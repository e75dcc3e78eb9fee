/*
 * Contract for an effect that fires particles at a position along a direction.
 */
using Microsoft.Xna.Framework;

namespace Nucleus.FX
{
    public interface IParticleSystemConfiguration
    {
        void Trigger(Vector2 position, Vector2 direction);
    }
}
