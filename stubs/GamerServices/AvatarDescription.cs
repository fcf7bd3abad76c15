// Stand-in for the Xbox 360 GamerServices AvatarDescription: the look of a player's avatar,
// fetched from the profile service. Local profiles have no stored look, so every fetch finishes
// at once with a valid placeholder description.

#region Using Statements
using System;
using System.Threading.Tasks;
#endregion

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Describes one avatar's look.
    /// </summary>
    public class AvatarDescription
    {
        AvatarDescription()
        {
        }

        /// <summary>
        /// True when the description can be drawn. Every stand-in description can.
        /// </summary>
        public bool IsValid
        {
            get { return true; }
        }

        /// <summary>
        /// Starts fetching the avatar of the given profile. The result is complete on return; the
        /// caller polls it, so the callback and state are accepted for its sake.
        /// </summary>
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object asyncState)
        {
            return Task.FromResult(new AvatarDescription());
        }

        /// <summary>
        /// Gives the description fetched by BeginGetFromGamer.
        /// </summary>
        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return ((Task<AvatarDescription>)result).Result;
        }

        /// <summary>
        /// Makes a description for a random avatar.
        /// </summary>
        public static AvatarDescription CreateRandom()
        {
            return new AvatarDescription();
        }
    }
}
