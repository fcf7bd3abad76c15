#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace Run
{
    /// <summary>
    /// Custom EventArgs type, which includes the Xbox controller
    /// player who triggered the event.
    /// </summary>
    internal class PlayerIndexEventArgs : EventArgs
    {
        /// <summary>
        /// The event carries the controller that made the choice, so a handler can act for that
        /// player.
        /// </summary>
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        /// <summary>
        /// Gets the index of the player who triggered this event.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }

        PlayerIndex playerIndex;
    }
}
