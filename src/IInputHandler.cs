/*
 * Declares an input source polled through Update with the game time that reports player actions as
 * events carrying PoniesVsDragonsEventArgs: quit, pause, move, ability, upgrade toggle, and
 * AllEvents.
 */
using System;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons
{
    interface IInputHandler
    {
        void Update(GameTime gameTime);
        event EventHandler<PoniesVsDragonsEventArgs> AllEvents;
        event EventHandler<PoniesVsDragonsEventArgs> QuitLevel;
        event EventHandler<PoniesVsDragonsEventArgs> PauseLevel;
        event EventHandler<PoniesVsDragonsEventArgs> MoveUnit;
        event EventHandler<PoniesVsDragonsEventArgs> UseAbility;
        event EventHandler<PoniesVsDragonsEventArgs> ToggleUpgrades;
    }
}
