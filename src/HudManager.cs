/*
 * Lays out and draws the player's on-screen panel in screen pixels: a bottom band a quarter of the
 * viewport tall holds the minimap, a health or respawn bar, one icon per ability, a gold counter
 * with the enemy's respawn countdown above it, and the last logged messages. The constructor fixes
 * every rectangle from the viewport size and the player hero's ability count. LoadContent then
 * fetches textures and fonts, and Draw reads live state from the ModelManager and the hero each
 * frame. LoadContent must run before Draw. Draw issues no Begin or End on the sprite batch, so the
 * caller must have begun it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace PoniesVsDragons {
	class HudManager
	{
        /// <summary>
        /// Side length in pixels of each ability icon; the 80-pixel border drawn around it leaves
        /// 15 pixels on every side (15 + 50 + 15).
        /// </summary>
        private const int ABILITY_ICON_SIZE = 50;
        private Rectangle uiRect;
        private Texture2D uiLeftBladeTexture;
        private Rectangle uiLeftBladeRect;
        private Texture2D uiRightBladeTexture;
        private Rectangle uiRightBladeRect;
        private Texture2D minimapBackground;
        private Texture2D minimapBorder;
        private Rectangle minimapRect;
        private Rectangle minimapBorderRect;
        private Texture2D minimapDot;
        private Texture2D solid;
        private Texture2D healthFullTexture;
        private Texture2D healthFullEdgeTexture;
        private Texture2D healthEmptyTexture;
        private Texture2D healthEmptyEdgeTexture;
        private Rectangle healthRect;
        private List<Texture2D> abilityTextures;
        private List<Rectangle> abilityRectangles;
        private List<Rectangle> abilityBorders;
        private Texture2D readyBorderTexture;
        private Texture2D goldTexture;
        private Rectangle goldRect;
        private ModelManager modelManager;
        private Hero hero;
        private SpriteFont cooldownFont;
        private SpriteFont healthFont;
        private SpriteFont goldFont;
        private SpriteFont enemyRespawnTimeFont;
        private SpriteFont loggerFont;
        /// <summary>
        /// Set only in the constructor, like every rectangle, so a later viewport resize changes
        /// none of the layout.
        /// </summary>
        private int viewportHeight;
        private int viewportWidth; 

        /// <summary>
        /// Minimap dot colours: heroes and creeps are coloured by whether their Owner is the player
        /// hero, cities and towers by kind alone.
        /// </summary>
        private Color PLAYER_COLOR = Color.Green;
        private Color ENEMY_COLOR = Color.Red;
        private Color CITY_COLOR = Color.Blue;
        private Color TOWER_COLOR = Color.Gray;
        private Color PLAYER_CREEP_COLOR = Color.Purple;
        private Color ENEMY_CREEP_COLOR = Color.Orange;
        private Color TREE_COLOR = Color.Olive;

        /// <summary>
        /// The hero is read from PlayerHero once here, so the ability layout and the hero used for
        /// health, gold and cooldowns stay fixed for this instance. For an 800x600 viewport, uiRect
        /// is (0,450,800,150), the minimap (8,442,150,150), its border (0,434,166,166) and the
        /// health bar (188,548,400,42).
        /// </summary>
        public HudManager(Viewport viewport, ModelManager modelManager) {
            this.modelManager = modelManager;
            hero = modelManager.PlayerHero;
            this.viewportHeight = viewport.Height;
            this.viewportWidth = viewport.Width;

            uiRect = new Rectangle(0, 3 * viewport.Height / 4,
                                            viewport.Width, viewport.Height / 4);

            // The minimap is square with the band's height and sits 8 pixels in from the left and
            // 8 pixels above the band. The border rectangle is 16 pixels larger and shifted so it
            // frames the map by 8 pixels on each side.
            minimapRect = new Rectangle(uiRect.Left + 8, uiRect.Top - 8,
                                            uiRect.Height, uiRect.Height);
            minimapBorderRect = new Rectangle(uiRect.Left, uiRect.Top - 16, 
                                uiRect.Height + 16, uiRect.Height + 16);

            // The health bar starts 30 pixels right of the minimap and ends 10 pixels above the
            // screen bottom (52 up, 42 tall).
            healthRect = new Rectangle(minimapRect.Right + 30, (uiRect.Bottom - 52),
                                            400, 42);

            abilityRectangles = new List<Rectangle>();

            // Icons run left to right from the health bar's left edge, each 30 pixels after the
            // previous one and 30 pixels above the health bar; for 800x600 the x values are 188,
            // 268, 348 and y is 468.
            int x = minimapRect.Right + 30;
            // The loop starts at 1, so there is one icon for every ability but the first,
            // Abilities.Count - 1 in all. Draw indexes HudAbilities and abilityTextures by the
            // same position, so HudAbilities needs at least that many entries.
            for (int i = 1; i < hero.Abilities.Count; i++) {
                Rectangle rect = new Rectangle(x, healthRect.Top - 
                    ABILITY_ICON_SIZE - 30, ABILITY_ICON_SIZE, ABILITY_ICON_SIZE);
                abilityRectangles.Add(rect);
                x = rect.Right + 30;
            }
            abilityBorders = new List<Rectangle>();
            for (int i = 1; i < hero.Abilities.Count; i++) {
                Rectangle rect = new Rectangle(abilityRectangles[i - 1].Left - 15, 
                    abilityRectangles[i - 1].Top - 15, 80, 80);
                abilityBorders.Add(rect);
            }

            // Gold sits in the panel's bottom-right 80x80 corner; Draw also uses this rectangle to
            // place the enemy respawn number above it.
            goldRect = new Rectangle(uiRect.Right - 80, uiRect.Bottom - 80, 80, 80);

            // The left blade covers three fifths of the band's width, and the right blade is a
            // 100x100 square in the bottom-right corner.
            uiLeftBladeRect = new Rectangle(0, uiRect.Top, 
                                            3 * viewport.Width / 5, uiRect.Height);
            uiRightBladeRect = new Rectangle(viewport.Width - 100, 
                                viewport.Height - 100,
                                100, 100);
        }

        /// <summary>
        /// Icon textures follow HudAbilities order, each named by the SpriteName of the ability it
        /// points to.
        /// </summary>
        public void LoadContent() {
            uiLeftBladeTexture = AssetManager.GetTexture("ui_left_blade");
            uiRightBladeTexture = AssetManager.GetTexture("ui_right_blade");
            minimapBackground = AssetManager.GetTexture("minimap");
            minimapBorder = AssetManager.GetTexture("map_border");
            minimapDot = AssetManager.GetTexture("minimap_dot");

            solid = AssetManager.GetTexture("blank");

            healthFullTexture = AssetManager.GetTexture("full");
            healthFullEdgeTexture = AssetManager.GetTexture("full_edge");
            healthEmptyTexture = AssetManager.GetTexture("empty");
            healthEmptyEdgeTexture = AssetManager.GetTexture("empty_edge");

            abilityTextures = new List<Texture2D>();
            for (int i = 0; i < hero.HudAbilities.Count; i++) {
                abilityTextures.Add(AssetManager.GetTexture(
                                      hero.Abilities[hero.HudAbilities[i]].SpriteName));
            }

            readyBorderTexture = AssetManager.GetTexture("border");

            goldTexture = AssetManager.GetTexture("money");

            cooldownFont = AssetManager.GetFont("LucidaConsole32");
            healthFont = AssetManager.GetFont("LucidaConsole12");
            goldFont = AssetManager.GetFont("LucidaConsole12");
            enemyRespawnTimeFont = AssetManager.GetFont("LucidaConsole32");
            loggerFont = AssetManager.GetFont("LucidaConsole12");
        }

        public void Update(GameTime gameTime) {

        }

        /// <summary>
        /// Draws in painter's order: blades, minimap and its dots, health bar, ability icons, gold,
        /// enemy timer and messages, so later items appear on top.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch) {

            // Draw background

            spriteBatch.Draw(uiLeftBladeTexture, uiLeftBladeRect, Color.Pink * 0.4f);
            spriteBatch.Draw(uiRightBladeTexture, uiRightBladeRect, Color.Pink * 0.4f);


            // Draw minimap

            spriteBatch.Draw(minimapBackground, minimapRect, Color.White);
            spriteBatch.Draw(minimapBorder, minimapBorderRect, Color.White);

            // put dots for heroes
            foreach (var uModel in modelManager.Heroes) {
                // Heroes use the sized overload for 6-pixel dots; every other marker is 4 pixels.
                if (uModel.Owner == modelManager.PlayerHero) {
                    spriteBatch.Draw(minimapDot, MinimapDotRect(uModel.Position, 6), PLAYER_COLOR);
                }
                else {
                    spriteBatch.Draw(minimapDot, MinimapDotRect(uModel.Position, 6), ENEMY_COLOR);
                }
            }

            // put a dot for every city
            foreach (var city in modelManager.Cities) {
                spriteBatch.Draw(minimapDot, MinimapDotRect(city.Position), CITY_COLOR);
            }

            // put a dot for every tower
            foreach (var tower in modelManager.Towers) {
                spriteBatch.Draw(minimapDot, MinimapDotRect(tower.Position), TOWER_COLOR);
            }

            // put a dot for every creep
            foreach (var creep in modelManager.Creeps) {
                if (creep.Owner == modelManager.PlayerHero) {
                    spriteBatch.Draw(minimapDot, MinimapDotRect(creep.Position), PLAYER_CREEP_COLOR);
                }
                else {
                    spriteBatch.Draw(minimapDot, MinimapDotRect(creep.Position), ENEMY_CREEP_COLOR);
                }
            }

            // Draw health

            spriteBatch.Draw(solid, new Rectangle(healthRect.Left - 1, healthRect.Top, 1, healthRect.Height), Color.Black);
            // The empty bar fills the whole rectangle. It has 1-pixel edge strips just inside both
            // ends and 1-pixel black lines just outside them, and the filled part is then drawn
            // over it from the left.
            spriteBatch.Draw(healthEmptyTexture, healthRect, Color.White);
            spriteBatch.Draw(healthEmptyEdgeTexture, new Rectangle(healthRect.Left, healthRect.Top, 1, healthRect.Height), Color.White);
            spriteBatch.Draw(healthEmptyEdgeTexture, new Rectangle(healthRect.Right - 1, healthRect.Top, 1, healthRect.Height), Color.White);
            spriteBatch.Draw(solid, new Rectangle(healthRect.Right, healthRect.Top, 1, healthRect.Height), Color.Black);

            // At zero or below health the bar turns into a respawn progress bar instead.
            if (hero.Health > 0) {
                // The fill width scales by Health / MaxHealth; 150 of 200 health fills 400 * 150 /
                // 200 = 300 pixels.
                spriteBatch.Draw(healthFullTexture, new Rectangle(healthRect.Left, healthRect.Top, (int)(healthRect.Width * hero.Health / hero.MaxHealth), healthRect.Height), Color.White);

                string health = String.Format("{0:F0} / {1}", hero.Health, hero.MaxHealth);
                spriteBatch.DrawString(healthFont, health,
                    new Vector2(healthRect.Left + 10, healthRect.Top + healthRect.Height / 2 - healthFont.MeasureString(health).Y / 2), Color.Black);

                // The regen rate is shown only while health is below its maximum, right-aligned 10
                // pixels in from the bar's end.
                if (hero.Health != hero.MaxHealth) {
                    string regenRate = String.Format("{0:F1}", hero.HealthRegenRate);
                    Vector2 regenRateDims = healthFont.MeasureString(regenRate);
                    spriteBatch.DrawString(healthFont, regenRate,
                        new Vector2(healthRect.Right - 10 - regenRateDims.X, healthRect.Top + healthRect.Height / 2 - regenRateDims.Y / 2), Color.Black);
                }
            }

            else {
                // The fill grows as the respawn timer runs down: with 5 of 20 seconds left it is
                // 400 - 400 * 5 / 20 = 300 pixels wide.
                spriteBatch.Draw(healthFullTexture, new Rectangle(healthRect.Left, healthRect.Top,
                    healthRect.Width - (int)(healthRect.Width * (modelManager.PlayerHero.RemainingRespawnTime / modelManager.PlayerHero.BaseRespawnTime)), healthRect.Height), Color.White);
               
                
                // The cast to int drops the fraction, so 4.9 seconds shows as 4.
                string respawnTime = String.Format("Time until respawn: {0}", (int)modelManager.PlayerHero.RemainingRespawnTime);
                spriteBatch.DrawString(healthFont, respawnTime,
                    new Vector2(healthRect.Left + 10, healthRect.Top + healthRect.Height / 2 - healthFont.MeasureString(respawnTime).Y / 2), Color.Black);
            }


            // Draw abilities

            for (int i = 0; i < abilityBorders.Count; i++) {

                // A ready ability, with no time left to wait, gets the highlight border and a
                // fully opaque icon.
                if (hero.Abilities[hero.HudAbilities[i]].TimeToUse <= TimeSpan.Zero) {
                    spriteBatch.Draw(readyBorderTexture, abilityBorders[i], Color.White);
                    spriteBatch.Draw(abilityTextures[i], abilityRectangles[i], Color.White);
                }

                else {
                    // While cooling down, the icon's opacity is the elapsed share of the cooldown:
                    // with a 10-second cooldown and 7.5 seconds left it is 2.5 / 10 = 0.25, rising
                    // to 1 as the ability becomes ready.
                    spriteBatch.Draw(abilityTextures[i], abilityRectangles[i],
                        Color.White * (float)((hero.Abilities[hero.HudAbilities[i]].Cooldown
                        - hero.Abilities[hero.HudAbilities[i]].TimeToUse).TotalMilliseconds
                        / hero.Abilities[hero.HudAbilities[i]].Cooldown.TotalMilliseconds));
                    // The number shown is the Seconds part of the remaining time plus one, so 7.5
                    // seconds left shows 8; it is centred on the icon.
                    string cooldown = (hero.Abilities[hero.HudAbilities[i]].TimeToUse.Seconds + 1).ToString();
                    spriteBatch.DrawString(cooldownFont, cooldown,
                        new Vector2(abilityRectangles[i].Left + abilityRectangles[i].Width / 2
                            - cooldownFont.MeasureString(cooldown).X / 2,
                        abilityRectangles[i].Top + abilityRectangles[i].Height / 2
                        - cooldownFont.MeasureString(cooldown).Y / 2), Color.Black);
                }
            }

            // Draw Gold
            spriteBatch.Draw(goldTexture, goldRect, Color.White);
            // Convert.ToInt32 rounds to the nearest whole number rather than truncating. The text
            // is centred on the gold icon but pushed 10 pixels down.
            string money = Convert.ToInt32(hero.Gold).ToString();
            spriteBatch.DrawString(goldFont, money,
                new Vector2(goldRect.Left + goldRect.Width / 2 - goldFont.MeasureString(money).X / 2,
                    goldRect.Top + 10 + goldRect.Height / 2 - goldFont.MeasureString(money).Y / 2), Color.Black);

            // The enemy hero's countdown appears only while its respawn time is positive, centred
            // horizontally over the gold icon and placed above it.
            if (modelManager.EnemyHero.RemainingRespawnTime > 0) {
                string time = Convert.ToInt32(modelManager.EnemyHero.RemainingRespawnTime).ToString();
                spriteBatch.DrawString(enemyRespawnTimeFont, time,
                    new Vector2(goldRect.Left + goldRect.Width / 2 - enemyRespawnTimeFont.MeasureString(time).X / 2,
                        goldRect.Top - 10 - goldRect.Height / 2 - enemyRespawnTimeFont.MeasureString(time).Y / 2), Color.Red);
            }

            // draw logger information
            List<String> messages = Logger.GetLastThreeMessages();
            // Message i is drawn 18 pixels higher than message i - 1, starting 40 pixels above the
            // bottom, in a column 550 pixels from the right edge.
            for (int i = 0; i < messages.Count; i++) {
                spriteBatch.DrawString(loggerFont, messages[i],
                    new Vector2(viewportWidth - 550, viewportHeight - 40 - 18 * i), 
                    Color.LimeGreen); 
            }

        }


        /// <summary>
        /// Maps a world position onto the minimap. X and Z are shifted by the half map size into
        /// 0..MapWidth and 0..MapHeight, scaled to the minimap's pixels, and subtracted from the
        /// right and bottom edges; Width + 8 equals Right because the map starts at x = 8. For a
        /// 150-pixel map the world origin lands at x = 158 - 75 - 2 = 81, and the extra 2 centres
        /// the 4-pixel dot.
        /// </summary>
        private Rectangle MinimapDotRect(Vector3 position) {
            var options = OptionManager.GetInstance().Scene;
            return new Rectangle(minimapRect.Width + 8 - Convert.ToInt32((position.X + options.MapHalfWidth)
             / options.MapWidth * minimapRect.Width) - 2,
                (minimapRect.Bottom - Convert.ToInt32((position.Z + options.MapHalfHeight) 
                / options.MapHeight * minimapRect.Height) - 2), 4, 4);
        }

        /// <summary>
        /// Same mapping with a caller-chosen size. The offset stays at 2, so dots larger than 4
        /// pixels extend further right and down from the mapped point.
        /// </summary>
        private Rectangle MinimapDotRect(Vector3 position, int size) {
            var options = OptionManager.GetInstance().Scene;
            return new Rectangle(minimapRect.Width + 8 - Convert.ToInt32((position.X + options.MapHalfWidth) 
                / options.MapWidth * minimapRect.Width) - 2,
                (minimapRect.Bottom - Convert.ToInt32((position.Z + options.MapHalfHeight) 
                / options.MapHeight * minimapRect.Height) - 2), size, size);
        }
    }
}
