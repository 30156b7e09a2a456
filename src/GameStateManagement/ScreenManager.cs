/*
 * Keeps the stack of screens and runs them. Each frame it reads the input once, updates the
 * screens from the top down over a copy of the stack (screens may add or remove screens while
 * they update), gives input only to the top screen that has the focus, and draws the visible
 * screens from the bottom up. Left clicks of the cursor go to that same screen's SelectAt. While
 * the game console is open, no screen gets input or clicks. The shared sprite batch, menu font and
 * blank texture are loaded through Game.Content, because AssetManager has not loaded anything yet
 * when the manager starts.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XNAGameConsole;

namespace PoniesVsDragons.GameStateManagement
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains a stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        /// <summary>
        /// The stack, bottom first.
        /// </summary>
        List<GameScreen> screens = new List<GameScreen>();

        /// <summary>
        /// Copy of the stack taken at the start of Update; RemoveScreen also drops screens from it
        /// so a removed screen is not updated later in the same frame.
        /// </summary>
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        InputState input = new InputState();

        Cursor cursor;

        SpriteBatch spriteBatch;
        SpriteFont font;
        Texture2D blankTexture;

        bool isInitialized;

        #endregion

        #region Properties

        /// <summary>
        /// A default SpriteBatch shared by all the screens. Screens Begin and End it themselves.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        /// <summary>
        /// The menu font shared by all the screens.
        /// </summary>
        public SpriteFont Font
        {
            get { return font; }
        }

        /// <summary>
        /// The game console; while it is open the screens get no input and no clicks.
        /// </summary>
        public GameConsole Console { get; set; }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new screen manager component. Runs inside the game's constructor, before
        /// there is a graphics device, so it only subscribes to the cursor's left click here.
        /// </summary>
        public ScreenManager(Game game, Cursor cursor)
            : base(game)
        {
            this.cursor = cursor;
            cursor.LeftClick += CursorLeftClick;
        }

        /// <summary>
        /// Initializes the component; the base loads the content. Screens added from now on load
        /// their content in AddScreen.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;
        }

        /// <summary>
        /// Creates the shared sprite batch and loads the font and blank texture, then the content
        /// of any screen added before this point.
        /// </summary>
        protected override void LoadContent()
        {
            ContentManager content = Game.Content;

            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = content.Load<SpriteFont>(@"Fonts\menufont");
            blankTexture = content.Load<Texture2D>(@"Textures\blank");

            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        /// <summary>
        /// Unloads the content of every screen.
        /// </summary>
        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Reads the input and lets each screen run its logic, from the top of the stack down.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Read the keyboard and gamepad once per frame, even while the console is open, so a
            // key typed into the console is not seen as a new press once it closes.
            input.Update();

            bool consoleHasInput = ConsoleHasInput();

            // Work on a copy, so screens added or removed during the loop do not disturb it.
            screensToUpdate.Clear();
            screensToUpdate.AddRange(screens);

            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // The first active screen gets the input, unless the console takes it; the
                    // screens below it never do.
                    if (!otherScreenHasFocus)
                    {
                        if (!consoleHasInput)
                        {
                            screen.HandleInput(input);
                        }

                        otherScreenHasFocus = true;
                    }

                    // A non-popup screen covers every screen below it.
                    if (!screen.IsPopup)
                    {
                        coveredByOtherScreen = true;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the visible screens, from the bottom of the stack up.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a new screen on top of the stack and loads its content.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer = null)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.IsExiting = false;

            // Before Initialize, LoadContent loads the screen with the others.
            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }

        /// <summary>
        /// Removes a screen at once and unloads its content. Removing a screen that is no longer
        /// in the stack does nothing. Usually screens call ExitScreen instead, so they can
        /// transition off.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            if (!screens.Remove(screen))
                return;

            screensToUpdate.Remove(screen);

            if (isInitialized)
            {
                screen.UnloadContent();
            }
        }

        /// <summary>
        /// A copy of the stack, bottom first; screens are added and removed only through
        /// AddScreen and RemoveScreen.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Draws a black rectangle over the whole viewport, used to fade screens in and out and
        /// to darken the screens behind popups. Alpha runs from 0 (clear) to 1 (black).
        /// </summary>
        public void FadeBackBufferToBlack(float alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin();
            spriteBatch.Draw(blankTexture, new Rectangle(0, 0, viewport.Width, viewport.Height),
                             Color.Black * alpha);
            spriteBatch.End();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// True while the console is open, and in the frame its toggle key is pressed.
        /// </summary>
        bool ConsoleHasInput()
        {
            return Console != null && (Console.Opened || input.IsToggleConsole(null));
        }

        /// <summary>
        /// Hands a left click to the screen that receives input, the topmost one transitioning on
        /// or active. An unconsumed click is not passed to the screens below it.
        /// </summary>
        void CursorLeftClick(object sender, CursorEventArgs e)
        {
            if (!Game.IsActive || ConsoleHasInput())
                return;

            for (int i = screens.Count - 1; i >= 0; i--)
            {
                GameScreen screen = screens[i];

                if (screen.IsExiting)
                    continue;

                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    screen.SelectAt((int)cursor.Position.X, (int)cursor.Position.Y);
                    return;
                }
            }
        }

        #endregion
    }
}
