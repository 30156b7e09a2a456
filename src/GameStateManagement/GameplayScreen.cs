/*
 * Runs the main play session: the constructor builds the camera, input controller, model and
 * particle managers, starts the gameplay music, resets upgrades and registers debug console
 * commands, and LoadContent then loads assets and connects the controller to the models. Each
 * Update advances models and particles only while the screen is active, but always refreshes the
 * HUD and points the camera at the hero. Controller and model events open the pause menu, the
 * upgrade screen or a game-over box, and quitting or finishing ends by loading the main menu.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PoniesVsDragons.ConsoleCommands;
using PoniesVsDragons.ParticleEngine;
using XNAGameConsole;

namespace PoniesVsDragons.GameStateManagement
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    public class GameplayScreen : GameScreen
    {
        GraphicsDevice graphicsDevice;
        SpriteBatch spriteBatch;
        ContentManager content;

        Viewport viewport;

        SpriteFont smallfont;
        SpriteFont mediumfont;
        SpriteFont bigfont;

        IInputHandler controller;
        FrameRateCounter frameRateCounter;

        ModelManager modelManager;
        ParticleManager particleManager;
        HudManager hudManager;
        OptionManager optionManager;
        AudioManager audioManager;
        Camera camera;

        Random random = new Random();


        /// <summary>
        /// Pause dimming from 0 to 1, stepped by 1/32 each Update, so a full fade takes 32 updates.
        /// </summary>
        float pauseAlpha;
        /// <summary>
        /// Camera offset from the hero: 600 up and 600 back along negative Z, a 45-degree downward
        /// view.
        /// </summary>
        Vector3 camVector = new Vector3(0, 600, -600);

        // Constructor.
        public GameplayScreen(ScreenManager screenManager)
            : base(screenManager)
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            graphicsDevice = ScreenManager.Game.GraphicsDevice;
            spriteBatch = ScreenManager.SpriteBatch;
            optionManager = OptionManager.GetInstance();
            camera = new Camera(graphicsDevice);

            // Shares the content manager held by LogoScreen instead of creating one.
            content = LogoScreen.Content;
            audioManager = AudioManager.GetInstance();
            audioManager.PlayBGM("bgm_gameplay");
            UpgradeManager.Reset();

            // Gamepad players get a gamepad controller and a hidden cursor; keyboard players get a
            // controller that also uses the console, cursor and camera.
            if (optionManager.PlayerControlType == ControlType.Gamepad)
            {
                controller = new GamePadController();
                (screenManager.Game as Game1).HideCursor();
            }
            else if (optionManager.PlayerControlType == ControlType.Keyboard)
            {
                controller = new KeyboardController((screenManager.Game as Game1).Console, (screenManager.Game as Game1).Cursor, camera);
            }
    
            // Pause and upgrade requests arrive as controller events, so this screen only reacts
            // to them.
            controller.PauseLevel += new EventHandler<PoniesVsDragonsEventArgs>(PauseLevel);
            controller.ToggleUpgrades += new EventHandler<PoniesVsDragonsEventArgs>(OpenUpgrades);

            modelManager = new ModelManager(camera, graphicsDevice);
            // HandleGameOver turns the model manager's GameOver event into the win or lose message
            // box.
            modelManager.GameOver+=new EventHandler<GameOverEventArgs>(HandleGameOver);

            
            particleManager = new ParticleManager(camera, graphicsDevice);
            modelManager.ParticleManager = particleManager;

            modelManager.Game = ScreenManager.Game as Game1;

            GameConsole console = (screenManager.Game as Game1).Console;

            // Registers the debug commands with the game console; those given modelManager work on
            // this session's models.
            console.AddCommand(new IConsoleCommand[] { new SetHeroPositionCommand(modelManager) });
            console.AddCommand(new IConsoleCommand[] { new GetHeroPositionCommand(modelManager) });
            console.AddCommand(new IConsoleCommand[] { new SetHeroSpawnPositionCommand() });
            console.AddCommand(new IConsoleCommand[] { new SetHeroFacingCommand(modelManager) });
            console.AddCommand(new IConsoleCommand[] { new SetAbilityCommand() });
            console.AddCommand(new IConsoleCommand[] { new GetAbilityCommand() });
            console.AddCommand(new IConsoleCommand[] { new GetUpgradesCommand(modelManager) });

            frameRateCounter = new FrameRateCounter(ScreenManager.Game);

            viewport = graphicsDevice.Viewport;
        }

        public override void LoadContent() {
            
            smallfont = AssetManager.GetFont("LucidaConsole12");
            mediumfont = AssetManager.GetFont("LucidaConsole12");
            bigfont = AssetManager.GetFont("LucidaConsole64");

            particleManager.LoadContent();
            modelManager.LoadContent();
            // The controller is hooked up only after the models have loaded.
            modelManager.HookupControllers(controller);
            
            frameRateCounter.LoadContent();
            hudManager = new HudManager(viewport, modelManager);
            hudManager.LoadContent();


            // Resets the game's elapsed time so the long load is not treated as one slow frame to
            // catch up on.
            ScreenManager.Game.ResetElapsedTime();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Passes false for coveredByOtherScreen so the base class is never told it is covered;
            // the real flag is used only for pauseAlpha below.
            base.Update(gameTime, otherScreenHasFocus, false);

            // Gradually fade in or out depending on whether we are covered by the pause screen.
            if (coveredByOtherScreen)
                pauseAlpha = Math.Min(pauseAlpha + 1f / 32, 1);
            else
                pauseAlpha = Math.Max(pauseAlpha - 1f / 32, 0);

            // Models and particles advance only while IsActive is true; the HUD and camera below
            // update every frame regardless.
            if (IsActive)
            {
                frameRateCounter.Update(gameTime);

                
                modelManager.Update(gameTime);
                particleManager.Update(gameTime);
            }

            hudManager.Update(gameTime);
            camera.Target = modelManager.PlayerHero.Position;
            camera.Position = modelManager.PlayerHero.Position + camVector;
        }


        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for the active player profile.
            PlayerIndex playerIndex;

            // Cancel asks for confirmation through QuitLevel instead of leaving at once; QuitLevel
            // ignores its null arguments.
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {

                QuitLevel(null, null);
            }
        }


        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice gd = ScreenManager.GraphicsDevice;

            gd.Clear(ClearOptions.Target | ClearOptions.Stencil, Color.Black, 0, 0);
            // Restores opaque blending, depth testing and wrapped sampling for 3D drawing, since
            // the previous frame's SpriteBatch pass leaves different states set.
            gd.BlendState = BlendState.Opaque;
            gd.DepthStencilState = DepthStencilState.Default;
            gd.SamplerStates[0] = SamplerState.LinearWrap;
            

            // Models draw before particles so particles blend over the solid scene, and the
            // SpriteBatch HUD goes on top of both.
            modelManager.Draw(gameTime);
            particleManager.Draw(gameTime);

            // draw the spritebatch stuff
            spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();
            frameRateCounter.Draw(gameTime);
            hudManager.Draw(spriteBatch);
            
            spriteBatch.End();
            // If the game is transitioning between screens, fade it out to black.
            if (TransitionPosition > 0 || pauseAlpha > 0)
            {
                // Mixes the transition fade with up to half of the pause fade: with 1 -
                // TransitionAlpha at 0 and pauseAlpha at 1, alpha is 0.5, dimming the game to half
                // behind the pause menu.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);

                ScreenManager.FadeBackBufferToBlack(alpha);
            }
            
           

        }


        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            audioManager.StopBGM();
            // Stops the music, then replaces the screens with the main menu and its background
            // through the loading screen.
            LoadingScreen.Load(ScreenManager, false, e.PlayerIndex,
                               new BackgroundScreen(ScreenManager),
                               new MainMenuScreen(ScreenManager));
        }

        private void PauseLevel(object sender, PoniesVsDragonsEventArgs e)
        {
            ScreenManager.AddScreen(new PauseMenuScreen(ScreenManager), null);
        }

        private void QuitLevel(object sender, PoniesVsDragonsEventArgs e)
        {
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(ScreenManager, "Are you sure you want to quit?");

            // Exiting happens only if the player accepts the box.
            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, null);
        }

        private void OpenUpgrades(object sender, PoniesVsDragonsEventArgs e)
        {
            UpgradeScreen upgradeScreen = new UpgradeScreen(ScreenManager, modelManager.PlayerHero, modelManager);
            ScreenManager.AddScreen(upgradeScreen, ControllingPlayer);
        }
        
        private void HandleGameOver(object sender, GameOverEventArgs e) { 
            string message;

            // The player wins when the hero's faction matches the winning faction, and loses
            // otherwise.
            if (modelManager.PlayerHero.Faction == e.WinningFaction)
            {
                message = "You Win!";
            }
            else
            {
                message = "You Lose. :-(";
            }

            MessageBoxScreen gameOverMessageBox = new MessageBoxScreen(ScreenManager, message);
            gameOverMessageBox.Accepted += GameOverMessageBoxAccepted;
            // Both accepting and cancelling the game-over box lead back to the main menu, so the
            // finished level is never resumed.
            gameOverMessageBox.Cancelled += GameOverMessageBoxAccepted;
            ScreenManager.AddScreen(gameOverMessageBox, ControllingPlayer);
        }

        private void GameOverMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ConfirmExitMessageBoxAccepted(sender, e);
        }
    }
}
