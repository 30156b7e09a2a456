/*
 * Carries the faction that won to handlers of a game-over event.
 */
using System;

namespace PoniesVsDragons.GameStateManagement
{
    class GameOverEventArgs : EventArgs
    {
        public Faction WinningFaction { get; set; }

        public GameOverEventArgs(Faction winningFaction)
        {
            WinningFaction = winningFaction;
        }
    }
}
