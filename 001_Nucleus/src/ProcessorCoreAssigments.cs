/*
 * Names two workloads, steering behaviours and fluid simulation, for assigning processor cores.
 */
using PelraFen.Effects;
using PelraFen.Entities;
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
