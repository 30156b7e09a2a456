/*
 * A screen node for one upgrade in an upgrade tree. The constructor builds child nodes recursively
 * from the upgrade's child names, handling one or two children. Each child is placed two heights
 * lower and added to a shared flat list. The constructor also wires the Up, Down, Left and Right
 * links used for menu navigation, and SetDirectionals stitches Left/Right links across
 * neighbouring subtrees. Draw recursively renders connector lines, a gold frame around the
 * selected node, the icon and faction badges. HitTest returns the upgrade under a point, searching
 * depth first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System;                   //Math
using System.Collections.Generic;

namespace PoniesVsDragons.GameStateManagement {
    class DrawableUpgrade {
        /// <summary>
        /// Navigation neighbours for menu movement; null where no move exists in that direction.
        /// </summary>
        public DrawableUpgrade Left { get; set; }
        public DrawableUpgrade Right { get; set; }
        public DrawableUpgrade Up { get; set; }
        public DrawableUpgrade Down { get; set; }
        public Rectangle DrawRectangle { get; set; }
        public Texture2D SpriteTexture { get; set; }
        public UpgradeInfo Upgrade { get; set; }
        /// <summary>
        /// Tree children; RightChild is set only when the upgrade has exactly two children.
        /// </summary>
        public DrawableUpgrade LeftChild { get; set; }
        public DrawableUpgrade RightChild { get; set; }
        private Texture2D blank;

        /// <summary>
        /// Each child is added to allUpgrades only after its own constructor returns, so
        /// grandchildren enter the list before their parents. This node is not added here; the
        /// caller adds roots.
        /// </summary>
        public DrawableUpgrade(UpgradeInfo upgradeInfo, Rectangle drawRect, List<DrawableUpgrade> allUpgrades) {
            this.blank = AssetManager.GetTexture("blank");
            this.Upgrade = upgradeInfo;
            this.DrawRectangle = drawRect;
            this.SpriteTexture = AssetManager.GetTexture(upgradeInfo.SpriteName);
            if (Upgrade.Children.Count == 2) { //Then we should make two more Drawables
                // The left child sits one width left and two heights down. For example, a 64x64
                // node at (100,50) puts its left child at (36,178) and its right child at
                // (164,178).
                LeftChild = new DrawableUpgrade(UpgradeManager.GetInstance().GetUpgrade(upgradeInfo.Faction, Upgrade.Children[0]), new Rectangle(DrawRectangle.X - DrawRectangle.Width, DrawRectangle.Y + (DrawRectangle.Height * 2), DrawRectangle.Height, DrawRectangle.Width), allUpgrades);
                RightChild = new DrawableUpgrade(UpgradeManager.GetInstance().GetUpgrade(upgradeInfo.Faction, Upgrade.Children[1]), new Rectangle(DrawRectangle.X + DrawRectangle.Width, DrawRectangle.Y + (DrawRectangle.Height * 2), DrawRectangle.Height, DrawRectangle.Width), allUpgrades);
                allUpgrades.Add(LeftChild);
                allUpgrades.Add(RightChild);
                LeftChild.Right = RightChild;
                RightChild.Left = LeftChild;
                LeftChild.Up = this;
                RightChild.Up = this;

                // When both children have their own children, the left subtree's innermost child
                // is joined to the right subtree's left child. The innermost child is its right
                // child if present, otherwise its only child.
                if (RightChild.LeftChild != null && LeftChild.LeftChild != null) {
                    DrawableUpgrade innerLeft = LeftChild.RightChild ?? LeftChild.LeftChild;
                    RightChild.LeftChild.Left = innerLeft;
                    innerLeft.Right = RightChild.LeftChild;
                }

                // Down always leads to the left child.
                this.Down = LeftChild;
            } else if (Upgrade.Children.Count == 1) { //Then just one more Drawable
                LeftChild = new DrawableUpgrade(UpgradeManager.GetInstance().GetUpgrade(upgradeInfo.Faction, Upgrade.Children[0]), new Rectangle(DrawRectangle.X, DrawRectangle.Y + (DrawRectangle.Height * 2), DrawRectangle.Height, DrawRectangle.Width), allUpgrades);
                allUpgrades.Add(LeftChild);
                this.Down = LeftChild;
                LeftChild.Up = this;
            }
        }

        /// <summary>
        /// Links two facing nodes both ways, then walks down. If both have exactly one child, it
        /// follows those children. Otherwise it pairs the left node's right child with the right
        /// node's left child. It stops when neither pattern holds.
        /// </summary>
        public static void SetDirectionals(DrawableUpgrade left, DrawableUpgrade right) {
            left.Right = right;
            right.Left = left;
            if (left.LeftChild != null && left.RightChild == null && right.LeftChild != null && right.RightChild == null) {
                SetDirectionals(left.LeftChild, right.LeftChild);
            }
            else if (left.RightChild != null && right.LeftChild != null) {
                SetDirectionals(left.RightChild, right.LeftChild);
            }
        }

        /*
         * Draws our sprite (with a highlight if we're selected) and then recursively
         * draws our children if we have any. Also draws lines between us and our children
         * if we have any.
         * **/
        public void Draw(SpriteBatch spriteBatch, UpgradeInfo upgradeInfo) {

            Color spriteDrawColor;

            /* Draw us */
            if (Upgrade.Purchased) {
                spriteDrawColor = Color.White;
            } else {
                spriteDrawColor = Color.DarkGray;
            }

            if (LeftChild != null) { //Then we have children (2nd gen or later)
                // Bottom-centre of this node, where the connector lines start.
                Vector2 selfTop = new Vector2(DrawRectangle.X + DrawRectangle.Width / 2, DrawRectangle.Y + DrawRectangle.Height);

                if (RightChild != null) { //Then we're the second generation of upgrades
                    // Top-centre of each child's rectangle, since the children sit at X minus
                    // Width and X plus Width.
                    Vector2 childLeftTop = new Vector2(DrawRectangle.X - DrawRectangle.Width / 2, DrawRectangle.Y + (DrawRectangle.Height * 2));
                    Vector2 childRightTop = new Vector2(DrawRectangle.X + (int)(DrawRectangle.Width * 1.5), DrawRectangle.Y + (DrawRectangle.Height * 2));

                    DrawLine(spriteBatch, blank, 1, Color.White, selfTop, childLeftTop);
                    DrawLine(spriteBatch, blank, 1, Color.White, selfTop, childRightTop);

                    if (Upgrade == upgradeInfo) {
                        // The gold rectangle is drawn before the sprite, so the sprite covers its
                        // centre and leaves a 10-pixel frame.
                        int selectedBorder = 10;
                        spriteBatch.Draw(blank, new Rectangle(DrawRectangle.X - selectedBorder, DrawRectangle.Y - selectedBorder, DrawRectangle.Width + selectedBorder * 2, DrawRectangle.Height + selectedBorder * 2), Color.Gold);
                    }

                    LeftChild.Draw(spriteBatch, upgradeInfo);
                    RightChild.Draw(spriteBatch, upgradeInfo);
                } else { //Then we're only the first generation (maybe)
                    // A single child sits straight below, so the line runs from this node's bottom
                    // to the child's top.
                    Vector2 childTop = new Vector2(selfTop.X, selfTop.Y + DrawRectangle.Height);

                    DrawLine(spriteBatch, blank, 1, Color.White, selfTop, childTop);

                    if (Upgrade == upgradeInfo) {
                        int selectedBorder = 10;
                        spriteBatch.Draw(blank, new Rectangle(DrawRectangle.X - selectedBorder, DrawRectangle.Y - selectedBorder, DrawRectangle.Width + selectedBorder * 2, DrawRectangle.Height + selectedBorder * 2), Color.Gold);
                    }

                    LeftChild.Draw(spriteBatch, upgradeInfo);
                }
            } else { //Then we don't have children (1st gen. only)
                if (Upgrade == upgradeInfo) {
                    int selectedBorder = 10;
                    spriteBatch.Draw(blank, new Rectangle(DrawRectangle.X - selectedBorder, DrawRectangle.Y - selectedBorder, DrawRectangle.Width + selectedBorder * 2, DrawRectangle.Height + selectedBorder * 2), Color.Gold);
                }
            }

            spriteBatch.Draw(SpriteTexture, DrawRectangle, spriteDrawColor);

            /* Need to draw the icons of the purchased upgrades if they are/have been purchased */
            if (UpgradeManager.GetInstance().GetUpgrade(Faction.PONY, Upgrade.Name) != null && UpgradeManager.GetInstance().GetUpgrade(Faction.PONY, Upgrade.Name).Purchased) {
                spriteBatch.Draw(AssetManager.GetTexture("ponyhead"), new Rectangle(DrawRectangle.Left - 15, DrawRectangle.Top - 15, 30, 30), Color.White);
            }
            
            if (UpgradeManager.GetInstance().GetUpgrade(Faction.DRAGON, Upgrade.Name) != null && UpgradeManager.GetInstance().GetUpgrade(Faction.DRAGON, Upgrade.Name).Purchased) {
                spriteBatch.Draw(AssetManager.GetTexture("dragonhead"), new Rectangle(DrawRectangle.Right - 15, DrawRectangle.Top - 15, 30, 30), Color.White);
            }
        }

        public UpgradeInfo HitTest(int x, int y) {
            UpgradeInfo ui = null;
            // Checks this node first, then the left subtree, then the right; the first hit wins.
            if (DrawRectangle.Contains(x, y)) {
                ui = Upgrade;
            }

            if (ui == null && LeftChild != null) {
                ui = LeftChild.HitTest(x, y);
            }

            if (ui == null && RightChild != null) {
                ui = RightChild.HitTest(x, y);
            }

            return ui;
        }

        #region line stuff

        private void DrawLine(SpriteBatch batch, Texture2D blank, float width, Color color, Vector2 point1, Vector2 point2) {
            // Stretches the blank texture into a line: X scale is the distance over the texture
            // width, rotated by the point-to-point angle. From (0,0) to (30,40), the length is 50
            // and the angle is about 0.93 radians. Thickness is width times the texture height.
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            float length = Vector2.Distance(point1, point2) / blank.Width;

            batch.Draw(blank, point1, null, color, angle, Vector2.Zero, new Vector2(length, width), SpriteEffects.None, 0);
        }

        #endregion


    }
}
