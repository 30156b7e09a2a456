/*
 * Polls one gamepad each frame and turns its sticks, buttons and trigger into level events: pause,
 * quit, unit movement, abilities and the upgrade toggle. Update compares the current pad state
 * with the one saved at the end of the previous call, so most buttons fire once per press. The
 * stick, the right trigger and the unit's Morale and Antimorale checks instead fire every frame
 * they hold. Each specific event is also forwarded through AllEvents, which the constructor wires
 * up, so one listener can observe everything. Unit must be assigned before Update runs on a
 * connected pad.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PoniesVsDragons
{
    class GamePadController:IInputHandler
    {
        #region Fields
        /// <summary>
        /// Saved at the end of each connected Update for press detection; it starts as the default
        /// state with every button released, so a button already held on the first frame counts as
        /// a new press.
        /// </summary>
        private GamePadState lastGamePadState;
        /// <summary>
        /// This is never assigned here, so it keeps the enum default, PlayerIndex.One.
        /// </summary>
        private PlayerIndex playerIndex;
        private UnitModel unit;
        /// <summary>
        /// Stick axes and the right trigger must pass 0.5 to count, ignoring small movements.
        /// </summary>
        private float analogThreshold = 0.5f;
        #endregion

        #region Public methods
        public GamePadController()
        {
            // Hooking FireAnyEvent onto every specific event also means those events are not null,
            // so the Fire methods for quit, pause, move and upgrades can invoke them without a
            // check.
            SubscribeToAllEvents();
        }

        public UnitModel Unit
        {
            get
            {
                return unit;
            }
            set
            {
                unit = value;
            }
        }

        public void Update(GameTime gameTime)
        {
            GamePadState currentGamePadState = GamePad.GetState(playerIndex);
            if (!currentGamePadState.IsConnected)
            {
                // Returning early also skips saving the state, so lastGamePadState keeps its value
                // from before the pad dropped out.
                return;
            }
            // Check for pause.
            if (currentGamePadState.Buttons.Start == ButtonState.Pressed &&
                this.lastGamePadState.Buttons.Start == ButtonState.Released)
            {
                FirePauseLevel(gameTime);
            }

            if (currentGamePadState.Buttons.Back == ButtonState.Pressed)
            {
                if (this.lastGamePadState.Buttons.Back == ButtonState.Released)
                {
                    FireQuitLevel(gameTime);
                }
            }

            // player movement
            if ((currentGamePadState.ThumbSticks.Left.X > analogThreshold) || (currentGamePadState.ThumbSticks.Left.X < -analogThreshold) ||
                (currentGamePadState.ThumbSticks.Left.Y > analogThreshold) || (currentGamePadState.ThumbSticks.Left.Y < -analogThreshold))
            {
                // Fires every frame while either axis is past the threshold, with X negated; stick
                // (0.7, 0.2) sends (-0.7, 0.2), while (0.3, 0.4) sends nothing.
                FireMoveUnit(gameTime, new Vector2(-currentGamePadState.ThumbSticks.Left.X, currentGamePadState.ThumbSticks.Left.Y));
            }

            if ((currentGamePadState.IsButtonDown(Buttons.A)) && (this.lastGamePadState.IsButtonUp(Buttons.A)))
            {
                FireUseAbility(gameTime, Buttons.A);
            }
            
            if ((currentGamePadState.IsButtonDown(Buttons.B)) && (this.lastGamePadState.IsButtonUp(Buttons.B)))
            {
                FireUseAbility(gameTime, Buttons.B);
            }
            
            if ((currentGamePadState.IsButtonDown(Buttons.X)) && (this.lastGamePadState.IsButtonUp(Buttons.X)))
            {
                FireUseAbility(gameTime, Buttons.X);
            }

            if ((currentGamePadState.IsButtonDown(Buttons.Y)) && (this.lastGamePadState.IsButtonUp(Buttons.Y)))
            {
                FireUseAbility(gameTime, Buttons.Y);
            }

            // There is no comparison with the last state here, so Hero Attack repeats every frame
            // the trigger is held past 0.5.
            if (currentGamePadState.Triggers.Right > analogThreshold)
            {
                FireUseAbility(gameTime, Buttons.RightTrigger);
            }

            if ((currentGamePadState.IsButtonDown(Buttons.LeftShoulder)) && (this.lastGamePadState.IsButtonUp(Buttons.LeftShoulder)))
            {
                FireOpenUpgrades(gameTime);
            }

            // These two abilities fire whenever the unit reports it can use them, without any
            // button press, and unit must not be null here.
            if (unit.CanUseAbility("Antimorale"))
            {
                FireUseAbility(gameTime, "Antimorale");
            }

            if (unit.CanUseAbility("Morale"))
            {
                FireUseAbility(gameTime, "Morale");
            }

            // This must stay last so every check above compares against the previous frame.
            this.lastGamePadState = currentGamePadState;
        }
        #endregion

        #region Event handling infrastructure
        public event EventHandler<PoniesVsDragonsEventArgs> AllEvents;
        public event EventHandler<PoniesVsDragonsEventArgs> QuitLevel;
        public event EventHandler<PoniesVsDragonsEventArgs> PauseLevel;
        public event EventHandler<PoniesVsDragonsEventArgs> MoveUnit;
        public event EventHandler<PoniesVsDragonsEventArgs> UseAbility;
        public event EventHandler<PoniesVsDragonsEventArgs> ToggleUpgrades;

        /// <summary>
        /// AllEvents gets the same sender and args that each specific event was raised with.
        /// </summary>
        void SubscribeToAllEvents()
        {
            this.PauseLevel += new EventHandler<PoniesVsDragonsEventArgs>(FireAnyEvent);
            this.QuitLevel += new EventHandler<PoniesVsDragonsEventArgs>(FireAnyEvent);
            this.MoveUnit += new EventHandler<PoniesVsDragonsEventArgs>(FireAnyEvent);
            this.UseAbility += new EventHandler<PoniesVsDragonsEventArgs>(FireAnyEvent);
            this.ToggleUpgrades += new EventHandler<PoniesVsDragonsEventArgs>(FireAnyEvent);
        }

        void FireQuitLevel(GameTime gameTime)
        {
            PoniesVsDragonsEventArgs args = new PoniesVsDragonsEventArgs(gameTime, PoniesVsDragonsEventArgs.EventType.QUIT);

            this.QuitLevel(this, args);
        }

        void FirePauseLevel(GameTime gameTime)
        {
            PoniesVsDragonsEventArgs args = new PoniesVsDragonsEventArgs(gameTime, PoniesVsDragonsEventArgs.EventType.PAUSE);

            this.PauseLevel(this, args);
        }

        void FireMoveUnit(GameTime gameTime, Vector2 delta)
        {
            PoniesVsDragonsEventArgs args = new PoniesVsDragonsEventArgs(gameTime, PoniesVsDragonsEventArgs.EventType.MOVE, delta);

            this.MoveUnit(this, args);
        }

        /// <summary>
        /// Maps a face button or trigger to an ability name. X and B depend on the owner's faction:
        /// for example, B gives Rainbow Laser for a pony and Firebreath for a dragon. A unit of any
        /// other faction gets no event.
        /// </summary>
        void FireUseAbility(GameTime gameTime, Buttons button)
        {
            string abilityName = "";

            switch (button)
            {
                case Buttons.RightTrigger:
                    {
                        abilityName = "Hero Attack";
                        break;
                    }
                case Buttons.A:
                    {
                        abilityName = "Build Tower";
                        break;
                    }

                case Buttons.X:
                    {
                        if (unit.Owner.Faction == Faction.PONY)
                        {
                            abilityName = "Group Heal";
                        }
                        else if(unit.Owner.Faction == Faction.DRAGON)
                        {
                            abilityName = "Roar";
                        }
                        else
                        {
                            return;
                        }
                        break;
                    }

                case Buttons.B:
                    {
                        if (unit.Owner.Faction == Faction.PONY)
                        {
                            abilityName = "Rainbow Laser";
                        }
                        else if(unit.Owner.Faction == Faction.DRAGON)
                        {
                            abilityName = "Firebreath";
                        }
                        else
                        {
                            return;
                        }
                        break;
                    }

                case Buttons.Y:
                    {
                        abilityName = "Dash";
                        break;
                    }
            }

            PoniesVsDragonsEventArgs args = new PoniesVsDragonsEventArgs(gameTime, PoniesVsDragonsEventArgs.EventType.ABILITY, abilityName);

            if (this.UseAbility != null)
            {
                this.UseAbility(this, args);
            }
        }

        /// <summary>
        /// Used for abilities named directly rather than chosen by a button.
        /// </summary>
        void FireUseAbility(GameTime gameTime, string abilityName)
        {
            PoniesVsDragonsEventArgs args = new PoniesVsDragonsEventArgs(gameTime, PoniesVsDragonsEventArgs.EventType.ABILITY, abilityName);

            if (this.UseAbility != null)
            {
                this.UseAbility(this, args);
            }
        }

        void FireOpenUpgrades(GameTime gameTime)
        {
            PoniesVsDragonsEventArgs args = new PoniesVsDragonsEventArgs(gameTime, PoniesVsDragonsEventArgs.EventType.UPGRADES);

            this.ToggleUpgrades(this, args);
        }

        void FireAnyEvent(Object sender, PoniesVsDragonsEventArgs e)
        {
            if (this.AllEvents != null)
            {
                this.AllEvents(sender, e);
            }
        }
        #endregion
    }
}
