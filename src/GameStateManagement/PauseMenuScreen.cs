/*
 * Pause menu with Resume and Quit entries. It pauses all game audio as soon as it is constructed
 * and restores it on resume. Quit first opens a confirmation message box, and only accepting that
 * box hands control to LoadingScreen with new background and main menu screens.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
#endregion

namespace PoniesVsDragons.GameStateManagement
{
    internal class PauseMenuScreen : MenuScreen
    {
        public PauseMenuScreen(ScreenManager screenManager)
            : base(screenManager, "Paused")
        {
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            MenuEntry quitGameMenuEntry = new MenuEntry("Quit Game");

            resumeGameMenuEntry.Selected += resumeGameMenuEntry_Selected;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);

            AudioManager.GetInstance().PauseAllSound();

            // Background music is paused only if it is playing, so the PausedBGM check on resume
            // tells whether it needs resuming.
            if (AudioManager.GetInstance().PlayingBGM())
                AudioManager.GetInstance().PauseBGM();
        }

        private void resumeGameMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            AudioManager.GetInstance().ResumeAllSound();

            if (AudioManager.GetInstance().PausedBGM())
                AudioManager.GetInstance().ResumeBGM();

            // Resume is handled as a cancel of this menu once the audio has been restored.
            OnCancel(sender, e);
        }

        private void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(ScreenManager, "Are you sure that you want to quit?");
            // Only acceptance is handled, so dismissing the box any other way leaves the pause
            // menu open.
            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;
            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }

        private void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(ScreenManager), new MainMenuScreen(ScreenManager));
        }
    }
}
