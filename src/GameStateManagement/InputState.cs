/*
 * Tracks keyboard and gamepad state for up to four players and turns it into edge-triggered
 * actions for menus and the game. Update must run once per frame: it moves each current state into
 * the previous slot before reading new ones, and every query compares the two. So an action is
 * reported only in the frame where a key or button goes from up to down, or where the left stick
 * crosses half deflection. Each query takes an optional player; with null it tests players One to
 * Four in that order and reports the first that matched. The console key is read from
 * OptionManager rather than fixed here.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PoniesVsDragons.GameStateManagement
{
    /// <summary>
    /// Helper for reading input from keyboard and gamepad. This class tracks both
    /// the current and previous state of both input devices, and implements query
    /// properties for high level input actions such as "move up through the menu"
    /// or "pause the game".
    /// </summary>
    public class InputState
    {
        #region Fields

        /// <summary>
        /// Sizes all four state arrays and the Update loop; PlayerIndex One to Four cast to array
        /// indexes 0 to 3.
        /// </summary>
        public const int MaxInputs = 4;

        /// <summary>
        /// Indexed by (int)PlayerIndex. Before the first Update these hold default states with
        /// nothing pressed, so a key already held at startup shows up as a new press on the first
        /// frame.
        /// </summary>
        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly KeyboardState[] PreviousKeyboardStates;

        public readonly GamePadState[] CurrentGamePadStates;
        public readonly GamePadState[] PreviousGamePadStates;

        /// <summary>
        /// A stick counts as pushed only past 0.5 on the tested axis, half of its range.
        /// </summary>
        Vector2 thumbStickThreshold = new Vector2(.5f, .5f);

        #endregion


        #region Initialization

        /// <summary>
        /// Constructs a new input state.
        /// </summary>
        public InputState()
        {
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            PreviousKeyboardStates = new KeyboardState[MaxInputs];

            CurrentGamePadStates = new GamePadState[MaxInputs];
            PreviousGamePadStates = new GamePadState[MaxInputs];
        }


        #endregion

        #region Public Methods


        /// <summary>
        /// Reads the latest state of the keyboard and gamepad.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                // Copying before reading is what keeps the previous state exactly one Update
                // behind; reversing these lines would make previous and current equal and no press
                // would ever be new.
                PreviousKeyboardStates[i] = CurrentKeyboardStates[i];
                CurrentKeyboardStates[i] = Keyboard.GetState((PlayerIndex)i);

                PreviousGamePadStates[i] = CurrentGamePadStates[i];
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
            }
        }


        /// <summary>
        /// Helper for checking if a key was newly pressed during this update. The
        /// controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When a keypress
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer,
                                     out PlayerIndex playerIndex)
        {
            // With a player given, only that player's slot is tested and that player is reported
            // even when nothing was pressed.
            if (controllingPlayer.HasValue)
            {
                // Read input from the specified player.
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                // True only in the one Update where the key goes down; while it stays held,
                // previous is also down and this returns false.
                return (CurrentKeyboardStates[i].IsKeyDown(key) &&
                        PreviousKeyboardStates[i].IsKeyUp(key));
            }
            else
            {
                // Accept input from any player.
                return (IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Four, out playerIndex));
            }
        }


        /// <summary>
        /// Helper for checking if a button was newly pressed during this update.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When a button press
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer,
                                              out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                // Read input from the specified player.
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                // Same edge test as for keys: down now and up in the previous Update.
                return (CurrentGamePadStates[i].IsButtonDown(button) &&
                        PreviousGamePadStates[i].IsButtonUp(button));
            }
            else
            {
                // Accept input from any player.
                return (IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Four, out playerIndex));
            }
        }

        bool IsThumbStickUp
            (PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;

                GamePadThumbSticks thumbState = CurrentGamePadStates[i].ThumbSticks;

                // Fires when the stick rises past the threshold in this Update. For example, Y
                // going from 0.3 to 0.8 fires once, then 0.8 to 0.9 does not. A previous value of
                // exactly 0.5 passes neither test, so that movement is not reported.
                if (thumbState.Left.Y > thumbStickThreshold.Y)
                    if (PreviousGamePadStates[i].ThumbSticks.Left.Y < thumbStickThreshold.Y)
                        return true;
                return false;
            }

            // With no player given, this tests each player in turn the same way as IsNewKeyPress,
            // and the first match wins.
            return IsThumbStickUp(PlayerIndex.One, out playerIndex) ||
                       IsThumbStickUp(PlayerIndex.Two, out playerIndex) ||
                       IsThumbStickUp(PlayerIndex.Three, out playerIndex) ||
                       IsThumbStickUp(PlayerIndex.Four, out playerIndex);

        }


        bool IsThumbStickDown
            (PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;

                GamePadThumbSticks thumbState = CurrentGamePadStates[i].ThumbSticks;

                // Mirrors the up test against -0.5. For example, Y going from -0.2 to -0.7 fires,
                // and staying at -0.7 does not.
                if (thumbState.Left.Y < -thumbStickThreshold.Y)
                    if (PreviousGamePadStates[i].ThumbSticks.Left.Y > -thumbStickThreshold.Y)
                        return true;
                return false;
            }

            return IsThumbStickDown(PlayerIndex.One, out playerIndex) ||
                       IsThumbStickDown(PlayerIndex.Two, out playerIndex) ||
                       IsThumbStickDown(PlayerIndex.Three, out playerIndex) ||
                       IsThumbStickDown(PlayerIndex.Four, out playerIndex);

        }

        bool IsThumbStickLeft
            (PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;

                GamePadThumbSticks thumbState = CurrentGamePadStates[i].ThumbSticks;

                // Uses the X axis: a move from -0.1 to -0.6 counts as a new push to the left.
                if (thumbState.Left.X < -thumbStickThreshold.X)
                    if (PreviousGamePadStates[i].ThumbSticks.Left.X > -thumbStickThreshold.X)
                        return true;
                return false;
            }

            return IsThumbStickLeft(PlayerIndex.One, out playerIndex) ||
                       IsThumbStickLeft(PlayerIndex.Two, out playerIndex) ||
                       IsThumbStickLeft(PlayerIndex.Three, out playerIndex) ||
                       IsThumbStickLeft(PlayerIndex.Four, out playerIndex);

        }

        bool IsThumbStickRight
            (PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;

                GamePadThumbSticks thumbState = CurrentGamePadStates[i].ThumbSticks;

                // Uses the X axis: a move from 0.1 to 0.6 counts as a new push to the right.
                if (thumbState.Left.X > thumbStickThreshold.X)
                    if (PreviousGamePadStates[i].ThumbSticks.Left.X < thumbStickThreshold.X)
                        return true;
                return false;
            }

            return IsThumbStickRight(PlayerIndex.One, out playerIndex) ||
                       IsThumbStickRight(PlayerIndex.Two, out playerIndex) ||
                       IsThumbStickRight(PlayerIndex.Three, out playerIndex) ||
                       IsThumbStickRight(PlayerIndex.Four, out playerIndex);

        }

        /// <summary>
        /// Checks for a "menu select" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer,
                                 out PlayerIndex playerIndex, out ControlType device)
        {
            // Space or Enter is tested before the gamepad A button. When both happen in the same
            // frame, the result reports the keyboard and the player found by the key test.
            if (IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex))
            {
                device = ControlType.Keyboard;
                return true;
            }
            else if (IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex))
            {
                device = ControlType.Gamepad;
                return true;
            }
            // With no select, device still needs a value and defaults to Keyboard. playerIndex
            // then holds whatever player the last test left, so callers should read it only when
            // this returns true.
            device = ControlType.Keyboard;
            return false;
        }


        /// <summary>
        /// Checks for a "menu cancel" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer,
                                 out PlayerIndex playerIndex)
        {
            // Escape on the keyboard or Back on the gamepad; playerIndex comes from whichever test
            // matched, or from the Back test when neither did.
            return (IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex));
        }

                /// <summary>
        /// Checks for a "Toggle Console" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsToggleConsole(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            // The key is fetched from OptionManager on every call, so a changed console key takes
            // effect at the next query.
            return (IsNewKeyPress(OptionManager.GetInstance().ConsoleKey, controllingPlayer, out playerIndex));
        }


        /// <summary>
        /// Checks for a "menu up" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            // The Left arrow also counts as menu up, just as Right counts as menu down below. One
            // Left press can therefore make both IsMenuUp and IsMenuLeft true.
            return (IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex) ||
                    IsNewKeyPress(Keys.Left, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                    IsThumbStickUp(controllingPlayer, out playerIndex));


        }


        /// <summary>
        /// Checks for a "menu down" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return (IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex) ||
                    IsNewKeyPress(Keys.Right, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                    IsThumbStickDown(controllingPlayer, out playerIndex)
                    );
        }


        /// <summary>
        /// Checks for a "menu left" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
         
        public bool IsMenuLeft(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            // Keyboard, D-pad and left stick are all edge-triggered, so holding any of them moves
            // one step only.
            return (IsNewKeyPress(Keys.Left, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
                    IsThumbStickLeft(controllingPlayer, out playerIndex)
                    );

        }


        /// <summary>
        /// Checks for a "menu right" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuRight(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return (IsNewKeyPress(Keys.Right, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out playerIndex) ||
                    IsThumbStickRight(controllingPlayer, out playerIndex));
        }


        /// <summary>
        /// Checks for a "pause the game" input action.
        /// The controllingPlayer parameter specifies which player to read
        /// input for. If this is null, it will accept input from any player.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            // P on the keyboard or Start on the gamepad.
            return (IsNewKeyPress(Keys.P, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// Checks for a "toggle upgrade screen" input action. 
        /// </summary>
        public bool IsUpgradeScreen(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            // U on the keyboard or the left shoulder button on the gamepad.
            return (IsNewKeyPress(Keys.U, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.LeftShoulder, controllingPlayer, out playerIndex));
        }
        #endregion
    }
}
