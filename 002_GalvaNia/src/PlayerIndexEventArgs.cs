using System;
using Microsoft.Xna.Framework;

namespace GalvaNia
{
    /// <summary>
    /// Event arguments carrying the index of the player who raised the event.
    /// </summary>
    class PlayerIndexEventArgs : EventArgs
    {
        /// <summary>
        /// Records which player triggered a menu or screen event.
        /// </summary>
        PlayerIndex playerIndex;

        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
