namespace Highscores2
{
    using System.Collections.Generic;

    /// <summary>
    /// An object for comparing highscores.
    /// </summary>
    public class HighscoreComparer : Comparer<Highscore>
    {
        /// <summary>
        /// Compares two highscore objects and returns the  comparison result.
        /// </summary>
        /// <param name="x">The first highscore object.</param>
        /// <param name="y">The second highscore object.</param>
        /// <returns>-1 if x is greater than y, 0 if they are equal. Returns 1 otherwise.</returns>
        public override int Compare(Highscore x, Highscore y)
        {
            if (x.Score > y.Score)
            {
                return -1;
            }

            if (x.Score >= y.Score)
            {
                return 0;
            }

            return 1;
        }
    }
}
