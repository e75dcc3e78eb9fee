/*
 * Carries a highscore in an event, with a flag for whether it came from the network. It also holds
 * its rank by gamertag, by game type, and by both together.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using PelraFen;

namespace Highscores2
{
	public class HighscoreEventArgs : EventArgs
	{
		public Highscore Score;
		public bool FromNetwork;

		public int RankInGamertag;
		public int RankInGametype;
		public int RankInGamertagAndGametype;
	}
}
