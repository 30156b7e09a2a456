/*
 * Menu screen where the player picks the pony or dragon faction from two portraits. Keyboard or
 * pad left/right, mouse hover and the select input change or confirm selectedFaction, and Draw
 * pulses the portrait that is currently selected. Confirming, either by the select input or by a
 * click through SelectAt, stores the faction in OptionManager, swaps the cursor texture and loads
 * the gameplay screen. Confirming with the select input also stores the control type.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PoniesVsDragons.GameStateManagement
{
    class CharacterPickScreen : GameScreen
    {
        Texture2D ponyTexture;
        Texture2D dragonTexture;

        Point ponySize = new Point(295, 409);
        Point dragonSize = new Point(304, 409);

        Rectangle ponyRect;
        Rectangle dragonRect;

        Faction selectedFaction;

        AudioManager audioManager = null;

        Vector2 lastMousePos;

        public CharacterPickScreen(ScreenManager screenManager)
            : base(screenManager)
        {
            Viewport viewPort = ScreenManager.Game.GraphicsDevice.Viewport;

            // The portraits sit 200 px in from the left and right edges and are centred
            // vertically. On a 1280x720 viewport, the pony is at (200, 155) and the dragon at
            // (776, 155).
            ponyRect = new Rectangle(200, (viewPort.Height - ponySize.Y) / 2, ponySize.X, ponySize.Y);
            dragonRect = new Rectangle(viewPort.Width - dragonSize.X - 200, (viewPort.Height - dragonSize.Y) / 2,
                dragonSize.X, dragonSize.Y);

            selectedFaction = Faction.PONY;

            audioManager = AudioManager.GetInstance();
        }

        public override void LoadContent()
        {
            dragonTexture = AssetManager.GetTexture("menu_dragon");
            ponyTexture = AssetManager.GetTexture("menu_pony");
        }

        public override void Draw(GameTime gameTime)
        {
            double time = gameTime.TotalGameTime.TotalSeconds;

            // A sine at 6 rad/s scaled by 10 swings between -10 and 10 about once every 1.05 s;
            // the int cast truncates toward zero.
            float pulsate = (float)Math.Sin(time * 6) * 10;
            int dragonSizeDiff = 0;
            int ponySizeDiff = 0;
            if (selectedFaction == Faction.PONY)
            {
                ponySizeDiff = (int)(pulsate);
            }
            else if (selectedFaction == Faction.DRAGON)
            {
                dragonSizeDiff = (int)(pulsate);
            }

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            // Only width and height change, so the portrait grows and shrinks from its fixed
            // top-left corner.
            spriteBatch.Draw(dragonTexture, new Rectangle(dragonRect.X, dragonRect.Y, dragonRect.Width + dragonSizeDiff,
                dragonRect.Height + dragonSizeDiff), Color.White * TransitionAlpha);

            spriteBatch.Draw(ponyTexture, new Rectangle(ponyRect.X, ponyRect.Y, ponyRect.Width + ponySizeDiff,
                ponyRect.Height + ponySizeDiff), Color.White * TransitionAlpha);

            spriteBatch.End();

            base.Draw(gameTime);
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex index;

            // Each direction acts only when it would switch factions, so the sound plays only on
            // an actual change.
            if (input.IsMenuRight(ControllingPlayer) && selectedFaction == Faction.PONY)
            {
                audioManager.PlaySoundFull("menu_dragon");
                selectedFaction = Faction.DRAGON;
            }
            else if (input.IsMenuLeft(ControllingPlayer) && selectedFaction == Faction.DRAGON)
            {
                audioManager.PlaySoundFull("menu_pony");
                selectedFaction = Faction.PONY;
            }
            else if (input.IsMenuCancel(ControllingPlayer, out index))
            {
                ScreenManager.RemoveScreen(this);
            }

            Vector2 mousePos = (ScreenManager.Game as Game1).Cursor.Position;
            float mouseX = mousePos.X;
            float mouseY = mousePos.Y;
            // Hover selection happens only when the cursor has moved since the last call, so a
            // still cursor resting on a portrait does not undo a keyboard choice. Bounds are
            // strict, so pixels on the edge of a portrait don't count.
            if (lastMousePos != mousePos)
            {
                if (mouseX > dragonRect.X && mouseX < dragonRect.X + dragonRect.Width && mouseY > dragonRect.Y && mouseY < dragonRect.Y + dragonRect.Height)
                {
                    selectedFaction = Faction.DRAGON;
                }

                if (mouseX > ponyRect.X && mouseX < ponyRect.X + ponyRect.Width && mouseY > ponyRect.Y && mouseY < ponyRect.Y + ponyRect.Height)
                {
                    selectedFaction = Faction.PONY;
                }
            }

            ControlType controlType;
            // The control type reported by the select input is stored before OnSelect starts
            // loading the gameplay screen.
            if (input.IsMenuSelect(ControllingPlayer, out index, out controlType))
            {
                // Select faction
                audioManager.PlaySoundControlled("menu_select");
                OptionManager.GetInstance().PlayerControlType = controlType;
                OnSelect(selectedFaction);
            }

            // Saved last so the next call can detect cursor movement; it starts at (0, 0).
            lastMousePos = mousePos;
        }

        private void OnSelect(Faction faction)
        {
            // Stores the faction, sets the cursor texture named from the lowercased faction plus
            // _cursor, and then hands off to LoadingScreen with a new GameplayScreen.
            OptionManager.GetInstance().PlayerFaction = faction;
            (ScreenManager.Game as Game1).Cursor.SetCursorTexture(AssetManager.GetTexture(faction.ToString().ToLower() + "_cursor"));
            LoadingScreen.Load(ScreenManager, true, ControllingPlayer, new GameplayScreen(ScreenManager));
        }

        /// <summary>
        /// Click handler that uses the same strict bounds as hover. It commits the faction of the
        /// portrait that was hit and returns true if either portrait was hit.
        /// </summary>
        public override bool SelectAt(int x, int y)
        {
            bool selected = false;
            if (x > dragonRect.X && x < dragonRect.X + dragonRect.Width && y > dragonRect.Y && y < dragonRect.Y + dragonRect.Height)
            {
                OnSelect(Faction.DRAGON);
                selected = true;
            }

            if (x > ponyRect.X && x < ponyRect.X + ponyRect.Width && y > ponyRect.Y && y < ponyRect.Y + ponyRect.Height)
            {
                OnSelect(Faction.PONY);
                selected = true;
            }

            return selected;
        }
    }
}
