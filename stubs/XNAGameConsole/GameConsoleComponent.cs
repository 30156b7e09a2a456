/*
 * Part of the stand-in for the outside in-game console library (XNAGameConsole). The drawable
 * component GameConsole adds to game.Components: each Update it opens or closes the console on a new
 * press of Options.ToggleKey, and while the console is open Draw shows a dark panel over the top of
 * the screen with the latest output lines and, below them, the prompt and the line being typed. Being
 * added after the screen manager and the cursor, it updates and draws after them. Its font,
 * Fonts\LucidaConsole12, loads through Game.Content.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XNAGameConsole
{
    class GameConsoleComponent : DrawableGameComponent
    {
        /// <summary>
        /// Pixels between the panel's edge and the text.
        /// </summary>
        private const int Margin = 6;

        private GameConsole console;
        private SpriteBatch spriteBatch;
        private SpriteFont font;
        private Texture2D blank;

        /// <summary>
        /// The keyboard as read by the previous Update, so a held toggle key toggles only once.
        /// </summary>
        private KeyboardState lastKeyboardState;

        public GameConsoleComponent(Game game, GameConsole console, SpriteBatch spriteBatch)
            : base(game)
        {
            this.console = console;
            this.spriteBatch = spriteBatch;
        }

        protected override void LoadContent()
        {
            // Loaded through Game.Content: the console exists before AssetManager has loaded anything.
            font = Game.Content.Load<SpriteFont>("Fonts\\LucidaConsole12");
            // Typed or written characters the font lacks are drawn as '?' instead of making
            // DrawString throw.
            if (font.DefaultCharacter == null)
            {
                font.DefaultCharacter = '?';
            }

            blank = new Texture2D(GraphicsDevice, 1, 1);
            blank.SetData(new Color[] { Color.White });

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            KeyboardState keyboardState = Keyboard.GetState();
            Keys toggleKey = console.Options.ToggleKey;
            if (keyboardState.IsKeyDown(toggleKey) && lastKeyboardState.IsKeyUp(toggleKey))
            {
                console.Toggle();
            }
            lastKeyboardState = keyboardState;

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (!console.Opened)
            {
                return;
            }
            // MonoGame initializes a component added during Game.Initialize only if it was added
            // before base.Initialize; Game1 creates the console after it, so the content may not be
            // loaded yet.
            if (font == null)
            {
                LoadContent();
            }

            Viewport viewport = GraphicsDevice.Viewport;
            int lineHeight = font.LineSpacing;
            int panelHeight = viewport.Height / 3;
            // One line is kept for the prompt, the rest show the newest output.
            int outputRows = (panelHeight - 2 * Margin) / lineHeight - 1;

            spriteBatch.Begin();
            spriteBatch.Draw(blank, new Rectangle(0, 0, viewport.Width, panelHeight), Color.Black * 0.75f);

            ReadOnlyCollection<string> lines = console.OutputLines;
            int first = Math.Max(0, lines.Count - outputRows);
            Vector2 position = new Vector2(Margin, Margin);
            for (int i = first; i < lines.Count; i++)
            {
                spriteBatch.DrawString(font, lines[i], position, Color.White);
                position.Y += lineHeight;
            }

            position.Y = Margin + outputRows * lineHeight;
            string prompt = console.Options.Prompt;
            spriteBatch.DrawString(font, prompt, position, console.Options.PromptColor);
            position.X += font.MeasureString(prompt).X;
            spriteBatch.DrawString(font, console.InputLine + "_", position, Color.White);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
