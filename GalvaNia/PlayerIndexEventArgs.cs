using System;
using Microsoft.Xna.Framework;

namespace GalvaNia
{
    /// <summary>
    /// Event arguments carrying the index of the player who raised the event.
    /// </summary>
    class PlayerIndexEventArgs : EventArgs
    {
        PlayerIndex playerIndex;

        /// <summary>
        /// The index is set only here, so it cannot change after the event is raised.
        /// </summary>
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
