/*
 * Base class for screens holding a title and a vertical list of MenuEntry lines. Up and Down (and
 * Left and Right, which InputState counts as up and down) move the selection with wrap-around,
 * moving the mouse over an entry selects it, and select, cancel and left clicks act on the
 * entries. Entry positions are computed in Draw, so a subclass that places its entries in its own
 * Draw gets hit-tested where it draws them. The menu slides in from the left and out to the right.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PoniesVsDragons.GameStateManagement
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    public abstract class MenuScreen : GameScreen
    {
        #region Fields

        protected List<MenuEntry> menuEntries = new List<MenuEntry>();
        protected int selectedEntry = 0;
        protected string menuTitle;

        /// <summary>
        /// Cursor position seen by the last HandleInput; hovering selects only when it changes,
        /// so the mouse does not override keyboard or gamepad navigation while it rests.
        /// </summary>
        Vector2 lastMousePos;

        AudioManager audioManager;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the list of menu entries, so derived classes can add or change the menu contents.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        protected MenuScreen(ScreenManager screenManager, string menuTitle)
            : base(screenManager)
        {
            this.menuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            audioManager = AudioManager.GetInstance();
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Moves the selection with the menu keys and the mouse, and selects or cancels.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            int previousEntry = selectedEntry;

            if (input.IsMenuUp(ControllingPlayer))
            {
                selectedEntry--;

                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;

                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }

            Vector2 mousePos = (ScreenManager.Game as Game1).Cursor.Position;
            if (mousePos != lastMousePos)
            {
                int hovered = GetEntryAt((int)mousePos.X, (int)mousePos.Y);

                if (hovered >= 0)
                    selectedEntry = hovered;
            }
            lastMousePos = mousePos;

            if (selectedEntry != previousEntry)
            {
                audioManager.PlaySoundFull("menu_hilight");
            }

            PlayerIndex playerIndex;
            ControlType controlType;

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex, out controlType))
            {
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        /// <summary>
        /// Selects the entry under a left click.
        /// </summary>
        public override bool SelectAt(int x, int y)
        {
            int entry = GetEntryAt(x, y);

            if (entry < 0)
                return false;

            selectedEntry = entry;
            OnSelectEntry(entry, ControllingPlayer ?? PlayerIndex.One);

            return true;
        }

        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            audioManager.PlaySoundControlled("menu_select");

            menuEntries[entryIndex].OnSelectEntry(playerIndex);
        }

        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        /// <summary>
        /// The index of the entry whose last drawn text contains the point, or -1.
        /// </summary>
        int GetEntryAt(int x, int y)
        {
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                int width = menuEntry.GetWidth(this);
                int height = menuEntry.GetHeight(this);

                // Entries are drawn with their origin half a line down, so Position is the middle
                // of the line's left edge.
                Rectangle bounds = new Rectangle((int)menuEntry.Position.X,
                                                 (int)menuEntry.Position.Y - height / 2,
                                                 width, height);

                if (bounds.Contains(x, y))
                    return i;
            }

            return -1;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Lays the entries out down the middle of the screen, sliding them in from the left
        /// while the menu transitions on and out to the right while it transitions off.
        /// </summary>
        protected virtual void UpdateMenuEntryLocations()
        {
            // The power curve slows the movement down as it nears the end.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            Vector2 position = new Vector2(0f, 175f);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                // Each entry is centred horizontally.
                position.X = ScreenManager.GraphicsDevice.Viewport.Width / 2 - menuEntry.GetWidth(this) / 2;

                if (ScreenState == ScreenState.TransitionOn)
                    position.X -= transitionOffset * 256;
                else
                    position.X += transitionOffset * 512;

                menuEntry.Position = position;

                position.Y += menuEntry.GetHeight(this);
            }
        }

        /// <summary>
        /// Updates the transition and the entries' selection pulses.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }

        /// <summary>
        /// Draws the menu entries and the title.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Positions are set here, just before drawing, so hit-tests use what is on screen.
            UpdateMenuEntryLocations();

            GraphicsDevice graphics = ScreenManager.GraphicsDevice;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            spriteBatch.Begin();

            for (int i = 0; i < menuEntries.Count; i++)
            {
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Draw(this, isSelected, gameTime);
            }

            // The title slides up out of view during transitions.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            Vector2 titlePosition = new Vector2(graphics.Viewport.Width / 2, 80);
            Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
            Color titleColor = new Color(192, 192, 192) * TransitionAlpha;
            float titleScale = 1.25f;

            titlePosition.Y -= transitionOffset * 100;

            spriteBatch.DrawString(font, menuTitle, titlePosition, titleColor, 0,
                                   titleOrigin, titleScale, SpriteEffects.None, 0);

            spriteBatch.End();
        }

        #endregion
    }
}
