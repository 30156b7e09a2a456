/*
 * Runs the startup sequence. A background thread loads the game's assets into a shared
 * ContentManager, while the screen shows a timed series of logo and portrait slides and a progress
 * bar fed by AssetManager's counters. Update starts the thread on its first call. It then polls
 * until loading is done and the minimum time has passed, and finally hands over to the loading
 * screen with the background and the main menu.
 */
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PoniesVsDragons.GameStateManagement
{
    /// <summary>
    /// The startup screen shows the logos and the team while the
    /// game assets load in the background.
    /// </summary>
    class LogoScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Sum of elapsed game time across Update calls; it selects the slide in Draw and decides
        /// when the screen may be left.
        /// </summary>
        private TimeSpan totalTimeDisplayed = TimeSpan.Zero;
        private Texture2D blank;
        private SpriteFont font;
        private Thread loader;
        /// <summary>
        /// Minimum time to stay on this screen, read from the options; each of the three slides
        /// gets about a third of it.
        /// </summary>
        private TimeSpan minDisplayTime;

        private Rectangle loadingBarRect;

        /// <summary>
        /// Static, so every LogoScreen shares one ContentManager; the asset loader fills it, and
        /// the Content property exposes it.
        /// </summary>
        private static ContentManager content;

        //teamlogo
        private Texture2D teamlogo;
        private Rectangle teamlogoRect;

        //white background
        private Rectangle whiteBackgroundRect;

        //second logo
        private Texture2D osulogo;
        private Rectangle osulogoRect;

        //team portraits
        private Texture2D jalranoPortrait;
        private Rectangle jalranoRect;

        private Texture2D elrinorPortrait;
        private Rectangle elrinorRect;

        private Texture2D evratixPortrait;
        private Rectangle evratixRect;

        private Texture2D matPortrait;
        private Rectangle matRect;
        
        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public LogoScreen(ScreenManager screenManager)
            : base(screenManager)
        {
            minDisplayTime = OptionManager.GetInstance().LogoScreenMinDisplay;

            Viewport viewport = screenManager.GraphicsDevice.Viewport;

            // The bar spans the width less 10 pixels on each side, is 20 pixels high and ends 10
            // pixels above the bottom edge.
            loadingBarRect = new Rectangle(10, viewport.Height - 30, viewport.Width - 20, 20);

            // Logos are centred; for example, a 1280x720 viewport puts the 640x453 team logo at
            // (320, 133).
            teamlogoRect = new Rectangle((viewport.Width-640)/2, (viewport.Height-453)/2, 640, 453);
            osulogoRect = new Rectangle((viewport.Width - 300) / 2, (viewport.Height - 300) / 2, 300, 300);
            whiteBackgroundRect = new Rectangle((viewport.Width - 375) / 2, (viewport.Height - 375) / 2, 375, 375);

            //devs are 166 x 200
            jalranoRect = new Rectangle((viewport.Width / 4 - 200) / 2, (viewport.Height - 200) / 2, 200, 200);
            elrinorRect = new Rectangle((viewport.Width / 4) + (viewport.Width / 4 - 166) / 2, (viewport.Height - 200) / 2, 166, 200);
            evratixRect = new Rectangle(viewport.Width / 2 + (viewport.Width / 4 - 162) / 2, (viewport.Height - 240) / 2, 162, 240);
            matRect = new Rectangle((3 * viewport.Width / 4) + (viewport.Width / 4 - 125) / 2, (viewport.Height - 200) / 2, 125, 200);
        }


        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {

            // Created only on the first load, so later instances reuse the same manager and the
            // assets it has already cached.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            
            blank = content.Load<Texture2D>(@"Textures\blank");
            font = content.Load<SpriteFont>(@"Fonts\LucidaConsole12");
            teamlogo = content.Load<Texture2D>(@"Textures\team_logo");
            osulogo = content.Load<Texture2D>(@"Textures\fenvivik_logo");
            jalranoPortrait = content.Load<Texture2D>(@"Textures\portrait_a");
            elrinorPortrait = content.Load<Texture2D>(@"Textures\portrait_b");
            evratixPortrait = content.Load<Texture2D>(@"Textures\portrait_c");
            matPortrait = content.Load<Texture2D>(@"Textures\portrait_d");
        }

        #endregion

        #region Update and Draw



        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passes false for coveredByOtherScreen, whatever the caller reports.
            base.Update(gameTime, otherScreenHasFocus, false);

            // The loader starts on the first Update only; later calls just poll the loaded flag
            // and the timer.
            if (loader == null)
            {
                loader = new Thread(delegate()
                    {
                        AssetManager.LoadAssets(content);
                    });
                loader.Start();
            }
            else
            {
                if (AssetManager.Loaded && totalTimeDisplayed > minDisplayTime)
                {
                    LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(ScreenManager), new MainMenuScreen(ScreenManager));
                }
            }

            // Time is added after the check, so the first frame counts as zero elapsed.
            totalTimeDisplayed += gameTime.ElapsedGameTime;
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();
            // Example: with a 6-second minimum, the team logo shows until about 1.98 s, the second
            // logo on a white square until about 4.02 s, and the portraits after that.
            if (totalTimeDisplayed < TimeSpan.FromSeconds(minDisplayTime.TotalSeconds * 0.33f))
            {
                spriteBatch.Draw(teamlogo, teamlogoRect, Color.White);
            }
            else if (totalTimeDisplayed < TimeSpan.FromSeconds(minDisplayTime.TotalSeconds * 0.67f))
            {
                spriteBatch.Draw(blank, whiteBackgroundRect, Color.White);
                spriteBatch.Draw(osulogo, osulogoRect, Color.White);
            }
            else
            {
                spriteBatch.Draw(jalranoPortrait, jalranoRect, Color.White);
                spriteBatch.Draw(elrinorPortrait, elrinorRect, Color.White);
                spriteBatch.Draw(evratixPortrait, evratixRect, Color.White);
                spriteBatch.Draw(matPortrait, matRect, Color.White);
            }
            
            
            //loading bar
            spriteBatch.Draw(blank, loadingBarRect, Color.Red);
            // The green width is the loaded fraction of the bar; for example, 30 of 60 assets on a
            // 1260-pixel bar gives 630 pixels of green over the red background.
            spriteBatch.Draw(blank, new Rectangle(loadingBarRect.X, loadingBarRect.Y, (int)(loadingBarRect.Width * ((float)AssetManager.NumberOfLoadedAssets / (float)AssetManager.TotalNumberOfAssets)), loadingBarRect.Height), Color.Green);
            // Draw runs on the game thread, while the loader thread updates the counters and the
            // message read here.
            spriteBatch.DrawString(font, AssetManager.Message, new Vector2(loadingBarRect.X, loadingBarRect.Y - 20), Color.White);
            spriteBatch.End();
        }

        #endregion

        public static ContentManager Content
        {
            get { return content; }
        }
    }
}
