/*
 * One steering behaviour that computes a force for a SimpleVehicle, with release and debug
 * drawing.
 */
using Microsoft.Xna.Framework;
using PelraFen.Renderer;

namespace PelraFen.Steering
{
    public interface ISteeringBehaviour
    {
        Vector2 CalculateSteeringForce(SimpleVehicle vehicle);
        void Release();
        void DebugDraw(DebugRenderer renderer);
    }
}
