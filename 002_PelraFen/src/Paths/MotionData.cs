/*
 * Plain holder for an X, Y position and a rotation.
 */
namespace PelraFen.Paths
{
    public class MotionData
    {
        public float X { get; set; }

        public float Y { get; set; }

        public float Rotation { get; set; }
    }
}
