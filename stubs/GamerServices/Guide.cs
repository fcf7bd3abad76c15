// Stand-in for the Xbox 360 GamerServices Guide: the system overlay for sign-in and the
// marketplace. The PC has neither, so sign-in just signs local profiles in on empty pads and the
// marketplace sells nothing, leaving the game in trial mode.

#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Sign-in, store and trial state.
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// True while the game has not been bought, which is always, since ShowMarketplace sells
        /// nothing.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return true; }
        }

        /// <summary>
        /// Signs a local profile in on every pad that has none. The pane count and online flag
        /// are accepted for the callers' sake; local profiles need neither.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Gamer.SignedInGamers.SignInEmptyPads();
        }

        /// <summary>
        /// Would open the store for the given pad. There is no store, so nothing is bought and
        /// IsTrialMode stays as it is.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }
}
