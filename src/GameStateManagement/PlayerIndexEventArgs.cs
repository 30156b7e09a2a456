using System;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons.GameStateManagement
{
    /// <summary>
    /// Custom EventArgs type which includes the index value
    /// for the player who triggered the event.
    /// </summary>
    public class PlayerIndexEventArgs : EventArgs
    {
        PlayerIndex playerIndex;

        /// <summary>
        /// Property for the index of the player who triggered the event.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }

        /// <summary>
        /// Constructs a new PlayerIndexEventArgs with the specified value.
        /// </summary>
        /// <param name="playerIndex">Index of the player who triggered the event.</param>
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }
    }
}
