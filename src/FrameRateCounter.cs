using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace PoniesVsDragons
{
    /// <summary>
    /// A frame rate counter, modified from the following website.
    /// http://forums.create.msdn.com/forums/p/10413/64313.aspx
    /// Readjusted to match accepted programming standards.
    /// </summary>
    public class FrameRateCounter
    {
        private Microsoft.Xna.Framework.Game game;
        private SpriteBatch spriteBatch;
        private SpriteFont spriteFont;

        private int frameRate = 0;
        private int frameCounter = 0;

        private TimeSpan elapsedTime = TimeSpan.Zero;

        /// <summary>
        /// Creates a new frame rate counter.
        /// </summary>
        /// <param name="game">The game in which is being calculated.</param>
        public FrameRateCounter(Microsoft.Xna.Framework.Game game)
        {
            this.game = game;
        }

        /// <summary>
        /// Loads the necessary sprite batch items and font.
        /// </summary>
        public void LoadContent()
        {
            spriteBatch = new SpriteBatch(game.GraphicsDevice);
            spriteFont = AssetManager.GetFont("LucidaConsole12");
        }

        /// <summary>
        /// Checks the frame count and records it in an integer.
        /// </summary>
        /// <param name="gameTime">The gameTime element.</param>
        public void Update(GameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;

            if (elapsedTime > TimeSpan.FromSeconds(1.0))
            {
                elapsedTime -= TimeSpan.FromSeconds(1.0);
                frameRate = frameCounter;
                frameCounter = 0;
            }
        }

        /// <summary>
        /// Simply adds up the frame counter, and outputs the frame rate to
        /// the top left of the screen.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Draw(GameTime gameTime)
        {
            frameCounter++;

            string fps = string.Format("fps: {0}", frameRate);

            spriteBatch.Begin();
            spriteBatch.DrawString(spriteFont, fps, new Vector2(33.0f, 33.0f), Color.Black);
            spriteBatch.DrawString(spriteFont, fps, new Vector2(32.0f, 32.0f), Color.White);
            spriteBatch.End();
        }
    }
}
