/*
 * Side an obstacle is seen from: outside, inside or both.
 */
namespace PelraFen.Steering
{
    public enum SeenFromState
    {
        Outside = 0,
        Inside = 1,
        Both = 2
    }
}
