/*
 * Drives a city unit automatically. Each Update fires the UseAbility event for the Healing Aura
 * and Spawn Creeps abilities whenever the unit reports it can use them. In the constructor, every
 * specific event is chained to FireAnyEvent, so AllEvents listeners see each event the controller
 * raises, together with that event's own listeners.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace PoniesVsDragons.InputHandling
{
    class CityAIController : IInputHandler
    {

        private UnitModel unit;

        private ModelManager modelManager;

        public CityAIController(UnitModel unit, ModelManager modelManager)
        {
            this.unit = unit;
            this.modelManager = modelManager;
            // Subscribing here gives each specific event at least one handler, so the Fire methods
            // can invoke their events directly without a null check.
            SubscribeToAllEvents();
        }

        public void Update(GameTime gameTime)
        {
            // The two checks are independent and run every frame, so one Update may fire both
            // abilities, or neither if neither is usable.
            if (unit.CanUseAbility("Healing Aura"))
            {
                FireUseAbility(gameTime, "Healing Aura");
            }
            if (unit.CanUseAbility("Spawn Creeps"))
            {
                FireUseAbility(gameTime, "Spawn Creeps");
            }

        }

        private void SubscribeToAllEvents()
        {
            // FireAnyEvent is attached first, so it forwards to AllEvents before any handlers that
            // other classes subscribe later.
            PauseLevel += FireAnyEvent;
            QuitLevel += FireAnyEvent;
            MoveUnit += FireAnyEvent;
            UseAbility += FireAnyEvent;
            ToggleUpgrades += FireAnyEvent;
        }

        // Create all of the appropriate events.
        public event EventHandler<PoniesVsDragonsEventArgs> AllEvents;
        public event EventHandler<PoniesVsDragonsEventArgs> QuitLevel;
        public event EventHandler<PoniesVsDragonsEventArgs> PauseLevel;
        public event EventHandler<PoniesVsDragonsEventArgs> MoveUnit;
        public event EventHandler<PoniesVsDragonsEventArgs> UseAbility;
        public event EventHandler<PoniesVsDragonsEventArgs> ToggleUpgrades;

        private void FireQuitLevel(GameTime gameTime)
        {
            PoniesVsDragonsEventArgs eventArgs =
                new PoniesVsDragonsEventArgs(gameTime, PoniesVsDragonsEventArgs.EventType.QUIT);
            QuitLevel(this, eventArgs);
        }

        private void FirePauseLevel(GameTime gameTime)
        {
            PoniesVsDragonsEventArgs eventArgs =
                new PoniesVsDragonsEventArgs(gameTime, PoniesVsDragonsEventArgs.EventType.PAUSE);
            PauseLevel(this, eventArgs);
        }

        private void FireMoveUnit(GameTime gameTime, Vector2 delta)
        {
            PoniesVsDragonsEventArgs eventArgs =
                new PoniesVsDragonsEventArgs(gameTime, PoniesVsDragonsEventArgs.EventType.MOVE, delta);
            MoveUnit(this, eventArgs);
        }

        private void FireUseAbility(GameTime gameTime, String abilityName)
        {
            PoniesVsDragonsEventArgs eventArgs =
                new PoniesVsDragonsEventArgs(gameTime, PoniesVsDragonsEventArgs.EventType.ABILITY, abilityName);
            UseAbility(this, eventArgs);
        }

        private void FireOpenUpgrades(GameTime gameTime)
        {
            PoniesVsDragonsEventArgs eventArgs =
                new PoniesVsDragonsEventArgs(gameTime, PoniesVsDragonsEventArgs.EventType.UPGRADES);
            ToggleUpgrades(this, eventArgs);
        }

        /// <summary>
        /// This method will be called everytime one of the events on this class fires.
        /// Allows tracking of anything one of these events fire.
        /// </summary>
        private void FireAnyEvent(object sender, PoniesVsDragonsEventArgs e)
        {
            // Nothing in this class subscribes to AllEvents, so it stays null until an outside
            // listener is added, and the check avoids invoking a null delegate.
            if (AllEvents != null)
            {
                AllEvents(sender, e);
            }
        }
    }
}
