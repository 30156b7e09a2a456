using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PoniesVsDragons.InputHandling;

namespace PoniesVsDragons.GameStateManagement
{
    class CreditScreen : GameScreen
    {
        #region Fields

        SpriteFont font;
        SpriteBatch spriteBatch;
        string[] credits;
        float creditsTop;
        Viewport viewport;

        #endregion

        #region Constructor
        public CreditScreen(ScreenManager screenManager)
            : base(screenManager)
        {
            using (StreamReader creditsFromFile = new StreamReader("credits.txt"))
            {
                credits = creditsFromFile.ReadToEnd().Split('\n');

                for (int i = 0; i < credits.Length; i++)
                {
                    credits[i] = credits[i].TrimEnd('\n', '\r', ' ', '\t');
                }
            }

            spriteBatch = this.ScreenManager.SpriteBatch;
            viewport = ScreenManager.Game.GraphicsDevice.Viewport;

            creditsTop = 40;
        }
        #endregion

        #region XNA Callbacks

        /// <summary>
        /// The load content for the CreditScreen
        /// </summary>
        public override void LoadContent()
        {
            font = AssetManager.GetFont("LucidaConsole12");
        }

        /// <summary>
        /// Closes the credit screen when the menu cancel input is pressed.
        /// </summary>
        /// <param name="input">The current input state.</param>
        public override void HandleInput(InputState input)
        {
            PlayerIndex player;
            if (input.IsMenuCancel(ControllingPlayer, out player))
            {
                ScreenManager.RemoveScreen(this);
            }
        }

        /// <summary>
        /// Update for the credit screen. Not much here.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="otherScreenHasFocus"></param>
        /// <param name="coveredByOtherScreen"></param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Draws the credit screen. Simply draw all the text from the credit string.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            spriteBatch.Begin();
            for (int i = 0; i < credits.Length; i++)
            {
                spriteBatch.DrawString(font, credits[i], new Vector2((viewport.Width - font.MeasureString(credits[i]).X) / 2, creditsTop + 40 * i), Color.White);
            }
            spriteBatch.End();
        }
        #endregion
    }
}
