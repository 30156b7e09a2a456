/*
 * Five-page instructions screen, pages 0 to 4, built on MenuScreen with Next and Back entries.
 * Next moves forward and Back moves back; at either end they call OnCancel to leave the screen
 * instead of wrapping. Draw picks the content for the current page and lays text and pictures out
 * around the viewport's horizontal center. Page 0 also renders 3D models through the screen's own
 * Camera. Every page finishes with the menu entries and a title that slides and fades with the
 * screen transition.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace PoniesVsDragons.GameStateManagement
{
    public class HowToPlayScreen : MenuScreen
    {

        /// <summary>
        /// Current page index, from 0 to lastPage. Draw chooses what to show with a chain of page
        /// checks.
        /// </summary>
        private int page;
        /// <summary>
        /// Draw has a branch only for pages 0 to 4. If this limit is raised without adding a
        /// branch, the extra page shows only the buttons and title.
        /// </summary>
        private int lastPage;

        private SpriteFont font;
        private SpriteFont titleFont;
        /// <summary>
        /// Separate camera used only for the View and Projection matrices of the page 0 models.
        /// </summary>
        private Camera camera;
        private GraphicsDevice graphics;

        private Texture2D cakeTexture;
        private Texture2D cupcakeTexture;
        private Texture2D volcanoTexture;
        private Texture2D volcanoSmallTexture;

        private Texture2D controllerPicture;
        private Texture2D keyboardPicture;
        private Texture2D mousePicture;

        private MenuEntry nextButton;
        private MenuEntry backButton;


        public HowToPlayScreen(ScreenManager screenManager)
            : base(screenManager, "How To Play")
        {
            // The screen always opens on the first page.
            page = 0;
            lastPage = 4;

            graphics = this.ScreenManager.GraphicsDevice;
            camera = new Camera(graphics);

            font = AssetManager.GetFont("LucidaConsole12");
            titleFont = ScreenManager.Font;

            cakeTexture = AssetManager.GetTexture("cake_picture");
            cupcakeTexture = AssetManager.GetTexture("cupcake_picture");
            volcanoTexture = AssetManager.GetTexture("volcano_picture");
            volcanoSmallTexture = AssetManager.GetTexture("volcano_small_picture");

            controllerPicture = AssetManager.GetTexture("controller_picture");
            keyboardPicture = AssetManager.GetTexture("keyboard_picture");
            mousePicture = AssetManager.GetTexture("mouse_picture");

            // Next is added first, so it is entry index 0 and Back is index 1 for selectedEntry.
            nextButton = new MenuEntry("Next");
            backButton = new MenuEntry("Back");

            nextButton.Selected += HowToPlayMenuNextSelected;
            backButton.Selected += HowToPlayMenuBackSelected;

            MenuEntries.Add(nextButton);
            MenuEntries.Add(backButton);
        }


        /// <summary>
        /// On the last page, Next closes the screen through OnCancel instead of wrapping around.
        /// </summary>
        void HowToPlayMenuNextSelected(object sender, PlayerIndexEventArgs e)
        {
            if (page < lastPage)
                ++page;
            else
                OnCancel(sender, e);
           
        }


        /// <summary>
        /// On page 0, Back closes the screen through OnCancel.
        /// </summary>
        void HowToPlayMenuBackSelected(object sender, PlayerIndexEventArgs e)
        {
            if (page > 0)
                --page;
            else
                OnCancel(sender, e);
        }


        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Squaring the transition position eases the title's slide. For example, 0.5 becomes
            // 0.25, which lifts the title 25 pixels further down in Draw.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            Vector2 position = new Vector2(graphics.Viewport.Width / 2, 80);
            Vector2 origin = new Vector2(0, 0);
            // Multiplying white by TransitionAlpha fades all text in and out with the screen
            // transition.
            var color = new Color(255, 255, 255) * TransitionAlpha;

            float scale = 1;
            float font_scale = 1;

            Vector2 titlePosition = position;

            graphics.BlendState = BlendState.Opaque;
            graphics.DepthStencilState = DepthStencilState.Default;
            graphics.SamplerStates[0] = SamplerState.LinearWrap;

            // Draws this font with characters 2 pixels closer together than its default spacing.
            font.Spacing = -2;

            // Buttons are placed relative to the horizontal center at a fixed height of 600: Next
            // 410 pixels right of it, Back 460 pixels left.
            int center = graphics.Viewport.Width / 2;
            nextButton.Position = new Vector2(center + 410, 600);
            backButton.Position = new Vector2(center - 460, 600);

            // Page 0 shows the goal and creep text, then draws city and creep models in 3D.
            if (page == 0)
            {
                spriteBatch.Begin();

                string title = "Goal";
                string description = "As a dragon, your goal is to take down the ponies'\ndesserts. The large cake cannot be attacked\nwithout destroying the cupcakes first.\n\n" +
                    "As a pony, your goal is to take down the dragons'\nvolcanoes. You cannot destroy the large volcano until\nthe smaller ones are destroyed.";


                // Centers the title by subtracting half its measured width. For example, a
                // 100-pixel title on a 1280-wide viewport starts at x = 590.
                spriteBatch.DrawString(titleFont, title, new Vector2(center - titleFont.MeasureString(title).X / 2,
                    titlePosition.Y + 40), color, 0, origin, scale, 0, 0);

                // Body text starts 450 pixels left of center, 40 pixels below the title line.
                spriteBatch.DrawString(font, description, new Vector2(center - 450, titlePosition.Y + 80), color,
                    0, origin, font_scale, 0, 0);

                title = "Creeps";
                description = "Creeps are weaker versions of you with only one attack.\nThey spawn every few seconds from your corner of the map.\n" +
                    "They will attack enemies for you. It's a good strategy\nto let them take damage instead of you and to attack the enemy\n"+
                    "when you are with your creeps.";
                spriteBatch.DrawString(titleFont, title, new Vector2(center - titleFont.MeasureString(title).X / 2,
                    titlePosition.Y + 240), color, 0, origin, scale, 0, 0);

                spriteBatch.DrawString(font, description, new Vector2(center - 450, titlePosition.Y + 280), color,
                    0, origin, font_scale, 0, 0);



                spriteBatch.End();
                // SpriteBatch.Begin with default settings switches to alpha blending, no depth
                // buffer and clamped sampling. These states are restored after End so the models
                // below draw with depth testing.
                graphics.BlendState = BlendState.Opaque;
                graphics.DepthStencilState = DepthStencilState.Default;
                graphics.SamplerStates[0] = SamplerState.LinearWrap;


                // Each model's world matrix scales by 5 and then translates. The Identity factor
                // has no effect. Because they are drawn after the text pass, the models appear
                // over any text they overlap.
                AssetManager.GetModel("pony_main_city").Draw(Matrix.Identity * Matrix.CreateScale(5, 5, 5) * Matrix.CreateTranslation(0, 30, -50), camera.View, camera.Projection);
                AssetManager.GetModel("pony_ancillary_city").Draw(Matrix.Identity * Matrix.CreateScale(5, 5, 5) * Matrix.CreateTranslation(10, 0, -80), camera.View, camera.Projection);
                AssetManager.GetModel("dragon_creep").Draw(Matrix.Identity * Matrix.CreateScale(5, 5, 5) * Matrix.CreateTranslation(75, 30, 30), camera.View, camera.Projection);
                AssetManager.GetModel("pony_creep").Draw(Matrix.Identity * Matrix.CreateScale(5, 5, 5) * Matrix.CreateTranslation(50, 0, 70), camera.View, camera.Projection);

            }
            else if (page == 1)
            {

                // Page 1 lists each side's abilities and the tower placement rule as text only.
                spriteBatch.Begin();

                string title = "Abilities";
                string description = "Abilities are on a short cooldown. Ponies and dragons have different abilities.";
                string pony_ability = "Pony\n     - Rainbow Laser: Shoots a rainbow laser that hits multiple enemies in a line\n" +
                    "     - Friendship Circle: Heals you and creeps around you over time\n" +
                    "     - Dash: Allows you to run really quickly for a few second";
                string dragon_ability = "Dragon\n     - Fire Breath: Breathes fire in a small area in front of the dragon\n" +
                    "     - Roar: Enemies around you run away for a few seconds\n" +
                    "     - Dash: Allows you to run really quickly for a few seconds";
                string tower = "Placing towers";
                string tower_desc = "Each hero has an ability to place a tower. These towers may only be placed near your own cities.";

                spriteBatch.DrawString(titleFont, title, new Vector2(center - titleFont.MeasureString(title).X / 2,
                    titlePosition.Y + 40), color, 0, origin, scale, 0, 0);

                spriteBatch.DrawString(font, description, new Vector2(center - 450, titlePosition.Y + 80), color,
                    0, origin, font_scale, 0, 0);


                spriteBatch.DrawString(font, pony_ability, new Vector2(center - 450, titlePosition.Y + 120), color,
                    0, origin, font_scale, 0, 0);

                spriteBatch.DrawString(font, dragon_ability, new Vector2(center - 450, titlePosition.Y + 200), color,
                    0, origin, font_scale, 0, 0);

                spriteBatch.DrawString(font, tower, new Vector2(center - 450, titlePosition.Y + 280), color,
                    0, origin, font_scale, 0, 0);

                spriteBatch.DrawString(font, tower_desc, new Vector2(center - 450, titlePosition.Y + 320), color,
                    0, origin, font_scale, 0, 0);



                spriteBatch.End();

            }

            else if (page == 2)
            {
                // Page 2 shows the mouse and keyboard controls beside pictures of both devices.
                spriteBatch.Begin();
                string title = "Controls";
                string keyboard = "Mouse & Keyboard\n     - Use cursor to aim\n     - Right mouse button to move in the direction of the cursor\n     " +
                    "- Left mouse button to shoot\n     - Press u for upgrade screen (either esc or u to leave upgrade screen)\n" +
                    "     - Abilities\n          - Press 1 to use your first ability (place a tower)\n          - Press 2 to use your second ability (rainbow Laser/fire breath)\n" +
                    "          - Press 3 to use your third ability (friendship circle/fear)\n          - Press 4 to use your fourth ability (dash)";

                // Pictures are drawn at their own pixel size, at fixed heights below the text.
                spriteBatch.Draw(keyboardPicture, new Rectangle(center - 460, 320, keyboardPicture.Width, keyboardPicture.Height), Color.White);
                spriteBatch.Draw(mousePicture, new Rectangle(center + 80, 320, mousePicture.Width, mousePicture.Height), Color.White);

                spriteBatch.DrawString(titleFont, title, new Vector2(center - titleFont.MeasureString(title).X / 2,
                    titlePosition.Y + 40), color, 0, origin, scale, 0, 0);

                spriteBatch.DrawString(font, keyboard, new Vector2(center - 460, titlePosition.Y + 80), color,
                    0, origin, font_scale, 0, 0);

                spriteBatch.End();
            }
            else if (page == 3)
            {
                // Page 3 shows the controller controls with one picture to the right of center.
                spriteBatch.Begin();
                string title = "Controls";
                string controller = "Controller\n     - Left stick for movement\n     - Right trigger to shoot\n     - Left bumper for upgrade screen\n" +
                    "     - Abilities\n          - Press A to place a tower\n          - Press B to use Rainbow Laser/Fire Breath\n          - Press Y to use your third ability (Dash)\n          " +
                    "- Press X friendship circle/fear";

                spriteBatch.Draw(controllerPicture, new Rectangle(center + 30, 300, controllerPicture.Width, controllerPicture.Height), Color.White);


                spriteBatch.DrawString(titleFont, title, new Vector2(center - titleFont.MeasureString(title).X / 2,
                    titlePosition.Y + 40), color, 0, origin, scale, 0, 0);

                spriteBatch.DrawString(font, controller, new Vector2(center - 460, titlePosition.Y + 80), color,
                    0, origin, font_scale, 0, 0);

                spriteBatch.End();
            }
            else if (page == 4)
            {
                // Page 4 explains gold and upgrades as a single block of text.
                spriteBatch.Begin();
                string title = "Upgrades & Gold";
                string desc = "You start with 1000 gold. You gain gold while you are alive. You get 750 gold when the enemy hero dies.\nYou may use this gold to purchase upgrades. If you are using a controller, you can get to the upgrade" +
                    "\nscreen by pressing the left bumper. Then move the control stick and press A to purchase an upgrade.\nOn the keyboard, press the u key. Then select an upgrade by moving the cursor and clicking with the" +
                    "\nleft mouse button. The upgrades are divided into 3 trees.\nYou must purchase the items at the top of each tree before purchasing the lower items.\nThe cost of each item is displayed when hovered over with the cursor," +
                    "\nor highlighted with the control stick.";


                spriteBatch.DrawString(titleFont, title, new Vector2(center - titleFont.MeasureString(title).X / 2,
                    titlePosition.Y + 40), color, 0, origin, scale, 0, 0);

                spriteBatch.DrawString(font, desc, new Vector2(center - 460, titlePosition.Y + 80), color,
                    0, origin, font_scale, 0, 0);
                spriteBatch.End();
            }




            // Draw each menu entry in turn.
            spriteBatch.Begin();
            // Menu entries and the title share one batch, drawn after the page content so they
            // appear on top of it.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                // An entry draws as selected only while this screen is active and its index
                // matches selectedEntry.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntry.Draw(this, isSelected, gameTime);
            }

            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            position = new Vector2(graphics.Viewport.Width / 2, 80);
            // Using half the measured title size as the origin centers the title on position.
            origin = titleFont.MeasureString(menuTitle) / 2;
            scale = 1.25f;

            // For example, a transitionOffset of 0.25 moves the title from y = 80 to y = 55; when
            // fully on screen it sits at 80.
            position.Y -= transitionOffset * 100;

            // Draw the menu title.
            spriteBatch.DrawString(titleFont, menuTitle, position, color, 0,
                                   origin, scale, 0, 0);

            spriteBatch.End();

        }

    }
}
