// Stand-in for the Xbox 360 GamerServices SignedInGamer, GamerPrivileges and
// SignedOutEventArgs: a local profile tied to one pad, its (fixed) rights, and the sign-out
// notice.

#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A profile signed in on one pad.
    /// </summary>
    public sealed class SignedInGamer : Gamer
    {
        readonly PlayerIndex playerIndex;
        readonly GamerPrivileges privileges = new GamerPrivileges();

        /// <summary>
        /// Raised after a profile has been signed out; the args carry the profile.
        /// </summary>
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        internal SignedInGamer(string gamertag, PlayerIndex playerIndex)
            : base(gamertag)
        {
            this.playerIndex = playerIndex;
        }

        /// <summary>
        /// The pad this profile is signed in on.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }

        /// <summary>
        /// What this profile may do. Local profiles may not buy content.
        /// </summary>
        public GamerPrivileges Privileges
        {
            get { return privileges; }
        }

        /// <summary>
        /// Signs the profile on the given pad out and raises SignedOut. Does nothing when the pad
        /// has no profile. Only tests call this; the PC has no sign-out of its own.
        /// </summary>
        internal static void SignOut(PlayerIndex playerIndex)
        {
            SignedInGamer gamer = Gamer.SignedInGamers.Remove(playerIndex);
            if (gamer == null)
                return;

            EventHandler<SignedOutEventArgs> handler = SignedOut;
            if (handler != null)
            {
                handler(null, new SignedOutEventArgs(gamer));
            }
        }
    }

    /// <summary>
    /// The rights of a signed-in profile.
    /// </summary>
    public sealed class GamerPrivileges
    {
        internal GamerPrivileges()
        {
        }

        /// <summary>
        /// Always false: there is no store for a local profile to buy from.
        /// </summary>
        public bool AllowPurchaseContent
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Carries the profile that was signed out.
    /// </summary>
    public class SignedOutEventArgs : EventArgs
    {
        readonly SignedInGamer gamer;

        /// <summary>
        /// Creates the args for the given profile.
        /// </summary>
        internal SignedOutEventArgs(SignedInGamer gamer)
        {
            this.gamer = gamer;
        }

        /// <summary>
        /// The profile that was signed out.
        /// </summary>
        public SignedInGamer Gamer
        {
            get { return gamer; }
        }
    }
}
