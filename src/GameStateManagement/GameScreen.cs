/*
 * Base class of every screen on the ScreenManager's stack. It holds the transition state machine:
 * a screen starts in TransitionOn with TransitionPosition 1, moves towards 0 while it is shown and
 * towards 1 while it is covered or exiting, and ExitScreen removes it once it is fully off (at once
 * when its off-time is zero). The virtual methods all default to doing nothing, so screens override
 * only what they need.
 */
using System;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons.GameStateManagement
{
    /// <summary>
    /// A screen is a single layer that has update and draw logic, and which
    /// can be combined with other layers to build up a complex menu system.
    /// </summary>
    public abstract class GameScreen
    {
        #region Fields

        /// <summary>
        /// 0 when fully on, 1 when fully off; a new screen starts fully off.
        /// </summary>
        float transitionPosition = 1;

        /// <summary>
        /// The flag passed to the last Update, kept for IsActive.
        /// </summary>
        bool otherScreenHasFocus;

        #endregion

        #region Properties

        /// <summary>
        /// The manager this screen belongs to; set by the constructor, so it is usable before
        /// AddScreen, and kept after the screen is removed.
        /// </summary>
        public ScreenManager ScreenManager { get; private set; }

        /// <summary>
        /// The player whose input this screen reads, or null to accept any player. Set by AddScreen.
        /// </summary>
        public PlayerIndex? ControllingPlayer { get; internal set; }

        /// <summary>
        /// A popup leaves the screens beneath it uncovered, so they keep being drawn.
        /// </summary>
        public bool IsPopup { get; protected set; }

        /// <summary>
        /// How long the screen takes to transition on when it is activated.
        /// </summary>
        public TimeSpan TransitionOnTime { get; protected set; }

        /// <summary>
        /// How long the screen takes to transition off when it is deactivated. Zero makes
        /// ExitScreen remove the screen at once.
        /// </summary>
        public TimeSpan TransitionOffTime { get; protected set; }

        /// <summary>
        /// The current position of the transition, from 0 (fully on) to 1 (fully off).
        /// </summary>
        public float TransitionPosition
        {
            get { return transitionPosition; }
        }

        /// <summary>
        /// The alpha of the screen transition, from 1 (fully on) to 0 (fully off).
        /// </summary>
        public float TransitionAlpha
        {
            get { return 1f - TransitionPosition; }
        }

        /// <summary>
        /// The current transition state.
        /// </summary>
        public ScreenState ScreenState { get; protected set; }

        /// <summary>
        /// True once ExitScreen has started a transition off; the next Updates finish it and
        /// remove the screen.
        /// </summary>
        public bool IsExiting { get; protected internal set; }

        /// <summary>
        /// True while the screen is transitioning on or active and no other screen has the focus,
        /// so it is the one that responds to input.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !otherScreenHasFocus &&
                       (ScreenState == ScreenState.TransitionOn ||
                        ScreenState == ScreenState.Active);
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Stores the manager, which screen constructors may already use.
        /// </summary>
        protected GameScreen(ScreenManager screenManager)
        {
            ScreenManager = screenManager;
            ScreenState = ScreenState.TransitionOn;
        }

        /// <summary>
        /// Load graphics content for the screen. Called by AddScreen.
        /// </summary>
        public virtual void LoadContent() { }

        /// <summary>
        /// Unload content for the screen. Called by RemoveScreen; shared content managers are left
        /// alone.
        /// </summary>
        public virtual void UnloadContent() { }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Runs the transition state machine. Unlike HandleInput, this is called on every screen
        /// in the stack, whether it has the focus, is covered or is exiting.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                      bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                // An exiting screen transitions off and is removed when the transition ends.
                ScreenState = ScreenState.TransitionOff;

                if (!UpdateTransition(gameTime, TransitionOffTime, 1))
                {
                    ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // A covered screen transitions off and then stays hidden.
                if (UpdateTransition(gameTime, TransitionOffTime, 1))
                {
                    ScreenState = ScreenState.TransitionOff;
                }
                else
                {
                    ScreenState = ScreenState.Hidden;
                }
            }
            else
            {
                // Otherwise the screen transitions on and then becomes active.
                if (UpdateTransition(gameTime, TransitionOnTime, -1))
                {
                    ScreenState = ScreenState.TransitionOn;
                }
                else
                {
                    ScreenState = ScreenState.Active;
                }
            }
        }

        /// <summary>
        /// Moves the transition position one step in the given direction (-1 on, 1 off). A zero
        /// time steps the whole way at once. Returns false once the end has been reached.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float transitionDelta;

            if (time == TimeSpan.Zero)
            {
                transitionDelta = 1;
            }
            else
            {
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds /
                                          time.TotalMilliseconds);
            }

            transitionPosition += transitionDelta * direction;

            if ((direction < 0 && transitionPosition <= 0) ||
                (direction > 0 && transitionPosition >= 1))
            {
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lets the screen respond to input. Only called for the top screen that has the focus,
        /// and not while the console is open.
        /// </summary>
        public virtual void HandleInput(InputState input) { }

        /// <summary>
        /// Handles a left click at the given screen position. Only called for the screen that
        /// receives input. Returns true when the click hit something.
        /// </summary>
        public virtual bool SelectAt(int x, int y)
        {
            return false;
        }

        /// <summary>
        /// Called when the screen should draw itself. The base draws nothing.
        /// </summary>
        public virtual void Draw(GameTime gameTime) { }

        #endregion

        #region Public Methods

        /// <summary>
        /// Tells the screen to go away. With a zero off-time the screen is removed at once;
        /// otherwise it transitions off first. Calling it again changes nothing.
        /// </summary>
        public void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
            {
                ScreenManager.RemoveScreen(this);
            }
            else
            {
                IsExiting = true;
            }
        }

        #endregion
    }
}
