using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using PoniesVsDragons.GameStateManagement;
using XNAGameConsole;
using PoniesVsDragons.ConsoleCommands;
using PoniesVsDragons.ParticleEngine;

namespace PoniesVsDragons
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Game
    {
        private GraphicsDeviceManager graphics;

        private ScreenManager screenManager;
        private OptionManager optionManager;
        private AudioManager audioManager;

        private GameConsole console;

        private Cursor cursor;
        #region Public Properties
        public GameConsole Console
        {
            get { return this.console; }
        }

        public Cursor Cursor
        {
            get { return this.cursor; }
        }
        #endregion
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(graphics_PreparingDeviceSettings);
            graphics.IsFullScreen = true;
            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;

            Content.RootDirectory = "Content";

            optionManager = OptionManager.GetInstance();

            this.cursor = new Cursor(this);
            this.screenManager = new ScreenManager(this, this.cursor);
            this.Components.Add(screenManager);
            this.Components.Add(cursor);

            this.audioManager = AudioManager.GetInstance();
        }


        private void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            DisplayMode currentDisplayMode = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
            int height = currentDisplayMode.Height;
            int width = currentDisplayMode.Width;
            if (!graphics.IsFullScreen)
            {
                height = (int)(height * .8);
                width = (int)(width * .8);
            }
            e.GraphicsDeviceInformation.PresentationParameters.BackBufferFormat = currentDisplayMode.Format;
            e.GraphicsDeviceInformation.PresentationParameters.BackBufferHeight = height;
            e.GraphicsDeviceInformation.PresentationParameters.BackBufferWidth = width;
        }



        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            screenManager.AddScreen(new LogoScreen(screenManager));

            SpriteBatch spriteBatch = new SpriteBatch(GraphicsDevice);
            console = new GameConsole(this, spriteBatch);
            console.Options.ToggleKey = OptionManager.GetInstance().ConsoleKey;
            console.Options.Prompt = "[PoniesVsDragons]>";
            console.Options.PromptColor = Color.LightCyan;
            console.Options.OpenOnWrite = false;
            console.AddCommand(new SaveOptionsCommand());
            screenManager.Console = console;
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {

            this.audioManager.Update();
            // The real update logic for the game is located in the ScreenManager
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            base.GraphicsDevice.Clear(Color.Black);
            // The real drawing logic is located in the ScreenManager ...
            base.Draw(gameTime);
        }

        public void HideCursor()
        {
            if (this.Components.Contains(this.cursor))
            {
                this.Components.Remove(this.cursor);
            }
        }

        public void ShowCursor()
        {
            if (!this.Components.Contains(this.cursor))
            {
                this.Components.Add(this.cursor);
            }
        }
    }
}
