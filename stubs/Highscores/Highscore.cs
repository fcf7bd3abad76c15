// Stand-in for the highscore library's Highscore: one entry in a course's best-times table.

#region Using Statements
using System;
#endregion

namespace Run
{
    /// <summary>
    /// One best time: who ran it and how long it took, in seconds.
    /// </summary>
    public class Highscore
    {
        readonly string gamer;
        readonly double score;

        internal Highscore(string gamer, double score)
        {
            this.gamer = gamer;
            this.score = score;
        }

        /// <summary>
        /// The gamertag of the player who set the time.
        /// </summary>
        public string Gamer
        {
            get { return gamer; }
        }

        /// <summary>
        /// The time in seconds; lower is better.
        /// </summary>
        public double Score
        {
            get { return score; }
        }
    }
}
