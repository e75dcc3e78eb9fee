/*
 * Adds a float range test against the absolute values of its bounds.
 */
namespace PelraFen
{
    public static class NumberExtensions
    {
        /// <summary>
        /// Is the number between |low| and |high| exclusively?
        /// 
        /// For instance:
        ///     var i = 5f;
        ///     var result = i.BetweenAbs(-5, 5); // result is false
        ///     var result2 = i.BetweenAbs(-4, 6); // result2 is true
        /// </summary>
        public static bool BetweenAbs(this float number, float low, float high)
        {
            // The signs of the bounds are dropped and both ends are exclusive, so the result is
            // always false when |low| is not below |high|. Example: 5 with -4 and 6 tests 4 < 5 <
            // 6, which is true.
            return (number > System.Math.Abs(low) && number < System.Math.Abs(high));
        }
    }
}
