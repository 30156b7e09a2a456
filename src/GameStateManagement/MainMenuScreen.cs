/*
 * The main menu, shown over the background after the logo screen and after every match. Its
 * entries stack the faction pick, how-to-play, options and credits screens on top of it, so each
 * of them returns here when it closes. Exit, and cancel on this menu, ask for confirmation before
 * ending the game. Loading the menu brings the cursor back with its default texture, because a
 * gamepad match hides the cursor and the faction pick replaces its texture.
 */
using Microsoft.Xna.Framework;

namespace PoniesVsDragons.GameStateManagement
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        #region Initialization

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen(ScreenManager screenManager)
            : base(screenManager, "Main Menu")
        {
            MenuEntry playGameMenuEntry = new MenuEntry("Play Game");
            MenuEntry howToPlayMenuEntry = new MenuEntry("How To Play");
            MenuEntry optionsMenuEntry = new MenuEntry("Options");
            MenuEntry creditsMenuEntry = new MenuEntry("Credits");
            MenuEntry exitMenuEntry = new MenuEntry("Exit");

            playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            howToPlayMenuEntry.Selected += HowToPlayMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            creditsMenuEntry.Selected += CreditsMenuEntrySelected;
            exitMenuEntry.Selected += ExitMenuEntrySelected;

            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(howToPlayMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

        /// <summary>
        /// Shows the cursor again with its default texture. Done here rather than in the
        /// constructor, which runs while the previous screens are still on show.
        /// </summary>
        public override void LoadContent()
        {
            Game1 game = ScreenManager.Game as Game1;

            game.ShowCursor();
            game.Cursor.SetCursorTexture(AssetManager.GetTexture("default_cursor"));
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CharacterPickScreen(ScreenManager), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the How To Play menu entry is selected.
        /// </summary>
        void HowToPlayMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new HowToPlayScreen(ScreenManager), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Options menu entry is selected.
        /// </summary>
        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreen(ScreenManager), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Credits menu entry is selected.
        /// </summary>
        void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreditScreen(ScreenManager), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Exit menu entry is selected.
        /// </summary>
        void ExitMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ConfirmExit(e.PlayerIndex);
        }

        /// <summary>
        /// Cancelling the main menu asks whether to exit the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ConfirmExit(playerIndex);
        }

        /// <summary>
        /// Shows a message box asking whether to exit the game.
        /// </summary>
        void ConfirmExit(PlayerIndex playerIndex)
        {
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(ScreenManager, "Are you sure you want to exit?");

            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }

        /// <summary>
        /// Event handler for when the user accepts the exit message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Exit();
        }

        #endregion
    }
}
