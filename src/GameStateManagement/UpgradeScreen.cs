/*
 * Screen where the player buys upgrades for their hero's faction. The constructor builds one
 * DrawableUpgrade tree per root upgrade, spaced side by side. Roots go in upgrades and every node
 * goes in allUpgrades, and the first root is selected. HandleInput moves the selection along node
 * links with the menu keys, or to the node under a moved cursor. It buys the selected upgrade on
 * select and closes on cancel or the upgrade-screen key, while SelectAt buys whatever node a click
 * lands on. Draw shows the trees, the selected upgrade's details and the hero's gold.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace PoniesVsDragons.GameStateManagement {
    class UpgradeScreen : GameScreen {

        AudioManager audioManager;
        Color lineColor = Color.Aqua;

        Vector2 lastMousePos;
        Texture2D blank;
        /// <summary>
        /// upgrades holds only the roots, whose Draw and HitTest recurse into their subtrees;
        /// allUpgrades holds every node, for lookups by UpgradeInfo.
        /// </summary>
        List<DrawableUpgrade> upgrades;
        List<DrawableUpgrade> allUpgrades;
        Hero playerHero;
        ModelManager modelManager;
        Rectangle uiRect;
        Rectangle goldRect;
        /// <summary>
        /// The selection is stored as an UpgradeInfo and mapped back to its node by reference match
        /// in allUpgrades whenever it is needed.
        /// </summary>
        UpgradeInfo selectedUpgrade;

        public UpgradeScreen(ScreenManager screenManager, Hero playerHero, ModelManager modelManager) : base(screenManager) {
            audioManager = AudioManager.GetInstance();
            this.modelManager = modelManager;
            this.upgrades = new List<DrawableUpgrade>();
            this.allUpgrades = new List<DrawableUpgrade>();
            this.playerHero = playerHero;

            Viewport viewport = this.ScreenManager.Game.GraphicsDevice.Viewport;
            Rectangle windowBounds = (ScreenManager.Game as Game1).Window.ClientBounds;

            //Determine box details
            Point startPoint = new Point(windowBounds.Width / 4, (int)(windowBounds.Height * .1));
            // The bottom quarter of the viewport; here it only positions the 80-pixel gold box in
            // its bottom-right corner.
            uiRect = new Rectangle(0, 3 * viewport.Height / 4, viewport.Width, viewport.Height / 4);

            List<UpgradeInfo> startingUpgrades = UpgradeManager.GetInstance().GetRootUpgradesForFaction(playerHero.Faction);

            // Root trees are spaced 3.5 texture widths apart; a 64-pixel texture gives 224 pixels.
            int widthBetweenTrees = (int)(3.5 * AssetManager.GetTexture("upgrade").Width);

            GenerateUpgradeTrees(startingUpgrades, startPoint, widthBetweenTrees, AssetManager.GetTexture("upgrade").Height);

            // With no roots for the faction, the selection stays null.
            if (upgrades.Count > 0) {
                selectedUpgrade = upgrades[0].Upgrade;
            }


            goldRect = new Rectangle(uiRect.Right - 80, uiRect.Bottom - 80, 80, 80);
        }

        public override void LoadContent() {
            blank = AssetManager.GetTexture("blank");
        }

        public override void Draw(GameTime gameTime) {
            Rectangle windowBounds = (ScreenManager.Game as Game1).Window.ClientBounds;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            /* Draw the lines/texts independently from the selected objects */
            foreach (DrawableUpgrade drawableUpgrade in upgrades) {
                drawableUpgrade.Draw(spriteBatch, selectedUpgrade);
            }

            /* Draw a black backdrop and draw the upgrades stats */
            spriteBatch.Draw(blank, new Rectangle((int)(windowBounds.Width * .05f), (int)(windowBounds.Height * .75f), (int)(windowBounds.Width * .9), (int)(windowBounds.Height * .2)), Color.Black);
            if (selectedUpgrade != null) {
                spriteBatch.DrawString(AssetManager.GetFont("menufont"), selectedUpgrade.Name, new Vector2((windowBounds.Width * .1f), (windowBounds.Height * .8f)), Color.White);
                spriteBatch.DrawString(AssetManager.GetFont("menufont"), "Cost: " + selectedUpgrade.Cost, new Vector2((windowBounds.Width * .8f), (windowBounds.Height * .8f)), Color.White);
                spriteBatch.DrawString(AssetManager.GetFont("LucidaConsole12"), selectedUpgrade.Description, new Vector2((windowBounds.Width * .1f), (windowBounds.Height * .9f)), Color.White);
            }
            

            /* Draw the gold UI */
            SpriteFont font = AssetManager.GetFont("LucidaConsole12");
            spriteBatch.Draw(AssetManager.GetTexture("money"), goldRect, Color.White);
            // Gold is shown as a whole number.
            string goldText = Convert.ToInt32(playerHero.Gold).ToString();
            // The text is centred in the gold box, then pushed 10 pixels down.
            spriteBatch.DrawString(font, goldText, new Vector2(goldRect.Left + (goldRect.Width / 2) - (font.MeasureString(goldText).X / 2),
                goldRect.Top + 10 + (goldRect.Height / 2) - (font.MeasureString(goldText).Y / 2)), Color.Black);

            spriteBatch.End();

            base.Draw(gameTime);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /*
         *  Builds a tree of DrawableUpgrades for each root upgrade, lays the
         *  roots out side by side and links neighbouring trees so the
         *  selection can move between them.
        */
        void GenerateUpgradeTrees(List<UpgradeInfo> startingUpgrades, Point startPoint, int widthBetweenTrees, int heightBetweenTiers) {
            // Each root is offset by another widthBetweenTrees. For example, with a start X of 320
            // and a spacing of 224, roots sit at 320, 544 and 768; node size comes from the
            // options.
            int curWidth = 0;
            for (int i = 0; i < startingUpgrades.Count; i++) {
                DrawableUpgrade du = new DrawableUpgrade(startingUpgrades[i],
                    new Rectangle(startPoint.X + curWidth, startPoint.Y, OptionManager.GetInstance().UpgradeWidth, OptionManager.GetInstance().UpgradeHeight), allUpgrades);

                /* No need to set any directionals for the very left/right roots */
                allUpgrades.Add(du);
                upgrades.Add(du);
                curWidth += (widthBetweenTrees);
            }

            for (int i = 0; i < upgrades.Count; i++) {
                DrawableUpgrade du = upgrades[i];

                // Every root after the first links back to its left neighbour, so together with
                // the first root's branch each adjacent pair is joined both ways. Where both
                // facing subtrees have inner children, SetDirectionals joins those too.
                if (i > 0) {
                    DrawableUpgrade left = allUpgrades.Where(u => u.Upgrade == startingUpgrades[i - 1]).First();
                    du.Left = left; left.Right = du;
                    if (left.RightChild != null && du.LeftChild != null) {
                        DrawableUpgrade.SetDirectionals(left.RightChild, du.LeftChild);
                    }
                } else if (i < upgrades.Count - 1) {
                    DrawableUpgrade right = allUpgrades.Where(u => u.Upgrade == startingUpgrades[i + 1]).First();
                    du.Right = right; right.Left = du;
                    if (right.LeftChild != null && du.RightChild != null) {
                        DrawableUpgrade.SetDirectionals(du.RightChild, right.LeftChild);
                    }
                }
            }
        }

        /* Draw lines as extended textures */
        private void DrawLine(SpriteBatch batch, Texture2D blank, float width, Color color, Vector2 point1, Vector2 point2) {
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            float length = Vector2.Distance(point1, point2) / blank.Width;

            batch.Draw(blank, point1, null, color, angle, Vector2.Zero, new Vector2(length, width), SpriteEffects.None, 0);
        }

        public override void HandleInput(InputState input) {
            PlayerIndex playerIndex;
            // Resolved afresh on each call from the stored selection; null when nothing matches.
            DrawableUpgrade selectedDrawable = allUpgrades.Where(u => u.Upgrade == selectedUpgrade).FirstOrDefault();

            // Removal does not stop this call; the rest of the input handling still runs.
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex)) {
                ScreenManager.RemoveScreen(this);
            }

            /* If we get in a bad state, go to the first state */
            if (selectedDrawable == null && upgrades.Count > 0) {
                selectedDrawable = upgrades[0];
                selectedUpgrade = selectedDrawable.Upgrade;
            }

            // playerIndex here is the one set by the cancel check. The four moves all start from
            // the same node found above, so a later true check overrides an earlier one within a
            // call.
            if (input.IsMenuUp(playerIndex) && selectedDrawable != null && selectedDrawable.Up != null) {
                selectedUpgrade = selectedDrawable.Up.Upgrade;
            }

            if (input.IsMenuDown(playerIndex) && selectedDrawable != null && selectedDrawable.Down != null) {
                selectedUpgrade = selectedDrawable.Down.Upgrade;
            }

            if (input.IsMenuLeft(playerIndex) && selectedDrawable != null && selectedDrawable.Left != null) {
                selectedUpgrade = selectedDrawable.Left.Upgrade;
            }

            if (input.IsMenuRight(playerIndex) && selectedDrawable != null && selectedDrawable.Right != null) {
                selectedUpgrade = selectedDrawable.Right.Upgrade;
            }

            if (input.IsUpgradeScreen(playerIndex)) {
                this.ExitScreen();
            }

            Vector2 mousePos = (ScreenManager.Game as Game1).Cursor.Position;
            int x = (int)mousePos.X;
            int y = (int)mousePos.Y;
            // Mouse selection applies only after the cursor moves, so a still cursor never undoes
            // keyboard navigation. The first root whose subtree contains the point wins.
            if (lastMousePos != mousePos) {
                foreach (DrawableUpgrade du in upgrades) {
                    UpgradeInfo ui = du.HitTest(x, y);
                    if (ui != null) {
                        selectedUpgrade = ui;
                        break;
                    }
                }
            }

            ControlType controlType;
            // On a successful purchase, the upgrade is also applied to existing units of its unit
            // type; either outcome is logged as a game event.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex, out controlType)) {
                if (UpgradeManager.GetInstance().PurchaseUpgrade(playerHero, selectedUpgrade.Name)) {
                    audioManager.PlaySoundControlled("menu_select");
                    modelManager.AddUpgradeToExistingUnits(selectedUpgrade, selectedUpgrade.UnitType);
                    Logger.AddMessage("You purchased: " + selectedUpgrade.Name + "!", MessageType.GAME_EVENT);
                } else {
                    Logger.AddMessage("Unable to buy upgrade " + selectedUpgrade.Name, MessageType.GAME_EVENT);
                }
            }

            // Saved so the next call can detect cursor movement.
            lastMousePos = mousePos;
        }

        void OnSelect() {
        }

        void OnClose(object sender, PoniesVsDragonsEventArgs e) {
            ScreenManager.RemoveScreen(this);
        }

        /// <summary>
        /// Tries every root subtree and attempts a purchase on each hit without changing the
        /// selection. Returns true if any node contained the point, even if the purchase failed.
        /// </summary>
        public override bool SelectAt(int x, int y) {
            bool wasClicked = false;

            foreach (DrawableUpgrade du in upgrades) {
                UpgradeInfo info = du.HitTest(x, y);
                if (info != null) {
                    wasClicked = true;
                    if (UpgradeManager.GetInstance().PurchaseUpgrade(playerHero, info.Name)) {
                        audioManager.PlaySoundControlled("menu_select");
                        modelManager.AddUpgradeToExistingUnits(info, info.UnitType);
                        Logger.AddMessage("You purchased: " + info.Name + "!", MessageType.GAME_EVENT);
                    } else {
                        Logger.AddMessage("Unable to buy upgrade " + info.Name, MessageType.GAME_EVENT);
                    }
                }
            }

            return wasClicked;
        }
    }
}
