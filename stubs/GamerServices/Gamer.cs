// Stand-in for the Xbox 360 GamerServices Gamer and SignedInGamerCollection: the profiles
// signed in on this machine. On the PC there is no sign-in service, so each of the four pads
// starts with a local profile named "Player 1" .. "Player 4".

#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A player profile, known by its gamertag.
    /// </summary>
    public abstract class Gamer
    {
        /// <summary>
        /// The profiles signed in on each pad. Starts with all four pads signed in.
        /// </summary>
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        string gamertag;

        /// <summary>
        /// Creates a profile with the given gamertag.
        /// </summary>
        internal Gamer(string gamertag)
        {
            this.gamertag = gamertag;
        }

        /// <summary>
        /// The profile's display name.
        /// </summary>
        public string Gamertag
        {
            get { return gamertag; }
        }

        /// <summary>
        /// The profiles signed in right now, indexed by pad. A pad with no profile gives null.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    /// <summary>
    /// The signed-in profiles, one slot per pad.
    /// </summary>
    public sealed class SignedInGamerCollection
    {
        const int PadCount = 4;

        readonly SignedInGamer[] gamers = new SignedInGamer[PadCount];

        /// <summary>
        /// Signs in a local profile on every pad.
        /// </summary>
        internal SignedInGamerCollection()
        {
            for (int i = 0; i < PadCount; i++)
            {
                gamers[i] = CreateLocalProfile((PlayerIndex)i);
            }
        }

        /// <summary>
        /// The profile signed in on the given pad, or null when the pad has none.
        /// </summary>
        public SignedInGamer this[PlayerIndex playerIndex]
        {
            get { return gamers[(int)playerIndex]; }
        }

        /// <summary>
        /// Signs a local profile in on every pad that has none.
        /// </summary>
        internal void SignInEmptyPads()
        {
            for (int i = 0; i < PadCount; i++)
            {
                if (gamers[i] == null)
                    gamers[i] = CreateLocalProfile((PlayerIndex)i);
            }
        }

        /// <summary>
        /// Takes the profile off the given pad and returns it, or null when the pad had none.
        /// </summary>
        internal SignedInGamer Remove(PlayerIndex playerIndex)
        {
            SignedInGamer gamer = gamers[(int)playerIndex];
            gamers[(int)playerIndex] = null;
            return gamer;
        }

        static SignedInGamer CreateLocalProfile(PlayerIndex playerIndex)
        {
            return new SignedInGamer("Player " + ((int)playerIndex + 1), playerIndex);
        }
    }
}
