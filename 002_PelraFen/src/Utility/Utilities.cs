/*
 * Provides static float helpers that all draw on the shared GlobalState.Random: uniform random
 * values, remapping a value from one interval to another, comparing a value against a range, a
 * clamped random walk, and blending floats and vectors into running accumulators.
 */
namespace PelraFen.Utility
{

    using Microsoft.Xna.Framework;

    using PelraFen.Physics;

    public class Utilities
    {
        /// <summary>
        /// Get a random number in the range [0f;1f)
        /// </summary>
        /// <returns>
        /// Random number
        /// </returns>
        public static float Random()
        {
            // Every helper here goes through this call, so they all advance the same
            // GlobalState.Random sequence.
            return (float)GlobalState.Random.NextDouble();
        }

        /// <summary>
        /// Get a random number in the range [lowerBound;upperBound)
        /// </summary>
        /// <param name="lowerBound">
        /// Lower bound
        /// </param>
        /// <param name="upperBound">
        /// Upper bound
        /// </param>
        /// <returns>
        /// Random number
        /// </returns>
        public static float Random(float lowerBound, float upperBound)
        {
            // With bounds 2 and 6 and Random() = 0.25, the result is 2 + 0.25 * 4 = 3. Swapped
            // bounds still give a value between the two.
            return lowerBound + (Random() * (upperBound - lowerBound));
        }

        /// <summary>
        /// Remap an interval to a different interval
        /// </summary>
        /// <param name="x">Value to remap</param>
        /// <param name="in0">Lower bound of original interval</param>
        /// <param name="in1">Upper bound of original interval</param>
        /// <param name="out0">Lower bound of new interval</param>
        /// <param name="out1">Upper bound of new interval</param>
        /// <returns>Remapped value</returns>
        public static float RemapInterval(float x, float in0, float in1, float out0, float out1)
        {
            // t is where x sits within the input interval. Equal in0 and in1 divide by zero and
            // give an infinite or NaN t. Nothing is clamped, so a value outside the interval
            // extrapolates: x = 15 over [0,10] mapped to [0,100] gives t = 1.5 and a result of
            // 150.
            float t = (x - in0) / (in1 - in0);
            return MathHelper.Lerp(out0, out1, t);
        }

        /// <summary>
        /// Remap an interval to a different interval, and clamp it to the output interval
        /// </summary>
        /// <param name="x">Value to remap</param>
        /// <param name="in0">Lower bound of original interval</param>
        /// <param name="in1">Upper bound of original interval</param>
        /// <param name="out0">Lower bound of new interval</param>
        /// <param name="out1">Upper bound of new interval</param>
        /// <returns>Remapped value</returns>
        public static float RemapIntervalClip(float x, float in0, float in1, float out0, float out1)
        {
            float t = (x - in0) / (in1 - in0);
            // t is computed as in RemapInterval but clamped first, so x = 15 over [0,10] mapped to
            // [0,100] gives 100, and x = -5 gives 0.
            return MathHelper.Lerp(out0, out1, MathHelper.Clamp(t, 0f, 1f));
        }

        /// <summary>
        /// Check if value is outside of range
        /// </summary>
        /// <param name="x">Value to check</param>
        /// <param name="lowerBound">Lower bound of range</param>
        /// <param name="upperBound">Upper bound of range</param>
        /// <returns>-1 if value is less than lower bound, 0 if value is in range, 1 if value is greater than upper bound</returns>
        public static int IntervalComparison(float x, float lowerBound, float upperBound)
        {
            // Both bounds are inclusive, so x equal to either bound returns 0.
            if (x < lowerBound)
                return -1;
            if (x > upperBound)
                return 1;
            return 0;
        }

        /// <summary>
        /// Random walk
        /// </summary>
        /// <param name="initial">Initial value</param>
        /// <param name="walkspeed">Walk speed</param>
        /// <param name="min">Lower bound</param>
        /// <param name="max">Upper bound</param>
        /// <returns>Walked result</returns>
        public static float ScalarRandomWalk(float initial, float walkspeed, float min, float max)
        {
            float x = initial;
            // Random() is mapped from [0,1) to [-1,1) and scaled, so one step moves at most
            // walkspeed in either direction before the clamp to [min,max]; for example, initial 5,
            // walkspeed 2 and Random() = 0.75 give r = 1 and a result of 6.
            float r = ((Random() * 2.0f) - 1.0f) * walkspeed;
            x += r;
            if (x < min)
                return min;
            if (x > max)
                return max;
            return x;
        }

        /// <summary>
        /// Quickly compute a square
        /// </summary>
        /// <param name="x">Input number</param>
        /// <returns>Square</returns>
        public static float Square(float x)
        {
            return x * x;
        }

        /// <summary>
        /// Blend a value into an accumulator
        /// </summary>
        /// <param name="smoothRate">How quickly to blend</param>
        /// <param name="newValue">Value to blend</param>
        /// <param name="smoothedAccumulator">Value to blend into</param>
        public static void BlendIntoAccumulator(float smoothRate, float newValue, ref float smoothedAccumulator)
        {
            // smoothRate is clamped to [0,1]: 0 leaves the accumulator as it is, and 1 replaces it
            // with newValue. For example, accumulator 10, newValue 20 and rate 0.25 give 12.5;
            // repeated calls close the remaining gap by the same fraction each time.
            smoothedAccumulator = MathHelper.Lerp(smoothedAccumulator, newValue, MathHelper.Clamp(smoothRate, 0.0f, 1.0f));
        }

        /// <summary>
        /// Blend a value into an accumulator
        /// </summary>
        /// <param name="smoothRate">How quickly to blend</param>
        /// <param name="newValue">Value to blend</param>
        /// <param name="smoothedAccumulator">Value to blend into</param>
        public static void BlendIntoAccumulator(float smoothRate, Vector2 newValue, ref Vector2 smoothedAccumulator)
        {
            // This is the same blend for vectors, applied to each component with the same clamped
            // rate.
            smoothedAccumulator = Vector2.Lerp(smoothedAccumulator, newValue, MathHelper.Clamp(smoothRate, 0.0f, 1.0f));
        }
    }
}
