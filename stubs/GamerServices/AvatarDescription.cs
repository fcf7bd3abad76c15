// Stand-in for the Xbox 360 GamerServices AvatarDescription: the look of a player's avatar,
// fetched from the profile service. Local profiles have no stored look, so every fetch finishes
// at once with a valid placeholder description.

#region Using Statements
using System;
using System.Threading;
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
        /// Starts fetching the avatar of the given profile. The result is complete on return;
        /// the callback, if any, runs before this returns.
        /// </summary>
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object asyncState)
        {
            if (gamer == null)
                throw new ArgumentNullException("gamer");

            FetchResult result = new FetchResult(new AvatarDescription(), asyncState);
            if (callback != null)
            {
                callback(result);
            }
            return result;
        }

        /// <summary>
        /// Gives the description fetched by BeginGetFromGamer.
        /// </summary>
        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            FetchResult fetch = result as FetchResult;
            if (fetch == null)
                throw new ArgumentException("The result did not come from BeginGetFromGamer.", "result");

            return fetch.Description;
        }

        /// <summary>
        /// Makes a description for a random avatar.
        /// </summary>
        public static AvatarDescription CreateRandom()
        {
            return new AvatarDescription();
        }

        /// <summary>
        /// An already-finished fetch.
        /// </summary>
        sealed class FetchResult : IAsyncResult
        {
            readonly AvatarDescription description;
            readonly object asyncState;
            ManualResetEvent waitHandle;

            public FetchResult(AvatarDescription description, object asyncState)
            {
                this.description = description;
                this.asyncState = asyncState;
            }

            public AvatarDescription Description
            {
                get { return description; }
            }

            public object AsyncState
            {
                get { return asyncState; }
            }

            public WaitHandle AsyncWaitHandle
            {
                get
                {
                    // Made on first use only, already set, since the fetch is done.
                    if (waitHandle == null)
                    {
                        ManualResetEvent created = new ManualResetEvent(true);
                        if (Interlocked.CompareExchange(ref waitHandle, created, null) != null)
                            created.Dispose();
                    }
                    return waitHandle;
                }
            }

            public bool CompletedSynchronously
            {
                get { return true; }
            }

            public bool IsCompleted
            {
                get { return true; }
            }
        }
    }
}
