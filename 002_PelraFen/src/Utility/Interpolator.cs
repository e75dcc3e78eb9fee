/*
 * Delegate taking float t, values b and c of type T, and float d, returning a float.
 */
namespace PelraFen.Utility
{
    public delegate float Interpolator<T>(float t, T b, T c, float d);
}
