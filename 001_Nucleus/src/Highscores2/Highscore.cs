/*
 * Holds one high-score entry and writes or reads it as a fixed sequence of binary fields. The
 * shorter constructors chain down to the six-argument one. When only a name and a score are given,
 * they fill in the current time, an empty game type, an empty note and a zero statistic.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace Highscores2
{
    public class Highscore
    {
        public DateTime Date;
        public string Gamertag;
        public string Gametype;
        public int Score;
        public int Statistic;
        public string Note;

        public Highscore()
        {
        }

        public Highscore(PlayerIndex playerIndex, int score)
            : this(Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[playerIndex] == null ? "Guest" : Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[playerIndex].Gamertag, score)
        {
        }

        public Highscore(string gamertag, int score)
            : this(DateTime.Now, gamertag, "", score, 0, "")
        {
        }

        public Highscore(DateTime date, string gamertag, string gametype, int score, int statistic, string note)
        {
            Date = date;
            Gamertag = gamertag;
            Gametype = gametype;
            Score = score;
            Statistic = statistic;
            Note = note;
        }

        public void Save(BinaryWriter writer)
        {
            // The field order here must match Load exactly. The date is stored as its tick count,
            // and each string must be non-null, because BinaryWriter.Write throws on a null
            // string.
            writer.Write(Date.Ticks);
            writer.Write(Gamertag);
            writer.Write(Gametype);
            writer.Write(Score);
            writer.Write(Statistic);
            writer.Write(Note);
        }

        public static Highscore Load(BinaryReader reader)
        {
            // Rebuilding the date from ticks restores the instant but not its DateTimeKind, which
            // comes back as Unspecified.
            DateTime date = new DateTime(reader.ReadInt64());
            string gamertag = reader.ReadString();
            string gametype = reader.ReadString();
            int score = reader.ReadInt32();
            int statistic = reader.ReadInt32();
            string note = reader.ReadString();

            return new Highscore(date, gamertag, gametype, score, statistic, note);
        }
    }
}
