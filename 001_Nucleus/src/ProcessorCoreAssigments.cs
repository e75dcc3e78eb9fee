using PelraFen.Effects;
using PelraFen.Entities;
using PelraFen.Pipeline;
using Microsoft.Xna.Framework;
using Nucleus.Events;

namespace Nucleus
{
    public enum ProcessorCoreAssigments
    {
        SteeringBehaviours,
        FluidSimulation
    }
}
