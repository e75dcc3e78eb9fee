/*
 * A path advances by a given speed and returns MotionData.
 */
namespace PelraFen.Paths
{
    public interface IPath
    {
        MotionData Move(float speed);
    }
}
