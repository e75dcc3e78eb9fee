/*
 * Stand-in for Microsoft.Xna.Framework.GamerServices (XNA 4.0), which MonoGame does not have: only the members
 * the game calls. There is no sign-in service here: one local player, named after the OS user, is signed in
 * for every PlayerIndex.
 */
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public abstract class Gamer
    {
        private static readonly SignedInGamerCollection _signedInGamers = new SignedInGamerCollection();

        public string Gamertag { get; protected set; }

        public static SignedInGamerCollection SignedInGamers
        {
            get { return _signedInGamers; }
        }
    }

    public sealed class SignedInGamer : Gamer
    {
        internal SignedInGamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public bool IsSignedInToLive
        {
            get { return true; }
        }
    }

    public sealed class SignedInGamerCollection
    {
        private readonly SignedInGamer _localGamer =
            new SignedInGamer(string.IsNullOrEmpty(Environment.UserName) ? "Player" : Environment.UserName);

        public int Count
        {
            get { return 1; }
        }

        public SignedInGamer this[PlayerIndex index]
        {
            get { return _localGamer; }
        }
    }

    public static class Guide
    {
        /// <summary>
        /// The local player is always signed in, so there is no sign-in pane to show.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineProfilesOnly)
        {
        }
    }
}
