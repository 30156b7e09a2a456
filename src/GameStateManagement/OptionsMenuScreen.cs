using Microsoft.Xna.Framework;

namespace PoniesVsDragons.GameStateManagement {
    class OptionsMenuScreen : MenuScreen {

        OptionManager optionManager;

        /// <summary>
        /// Constructor.
        /// </summary>
        public OptionsMenuScreen(ScreenManager screenManager)
            : base(screenManager, "Options") {
            optionManager = OptionManager.GetInstance();

            SetMenuEntryText();
            MenuEntry back = new MenuEntry("Back");
            back.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(back);
        }

        void SetMenuEntryText() {
        }
        /// <summary>
        /// Event handler for when the Player Control menu entry is selected.
        /// </summary>
        void PlayerControlMenuEntrySelected(object sender, PlayerIndexEventArgs e) {
            SetMenuEntryText();
        }

    }

}
