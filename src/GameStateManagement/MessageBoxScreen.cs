/*
 * Shows a modal confirm/cancel popup over the current screens and dims what lies beneath. It
 * reports the player's choice through Accepted or Cancelled and then removes itself. The text is
 * fixed at construction, and LoadContent takes the background texture from AssetManager. Each
 * input pass either accepts, cancels or does nothing, and Draw centres the text inside a padded
 * gradient panel.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace PoniesVsDragons.GameStateManagement
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?" 
    /// confirmation messages.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Full text to show, already holding the usage line when requested; MeasureString measures
        /// it as is, so that newline makes the panel one line taller.
        /// </summary>
        string message;
        Texture2D gradientTexture;

        #endregion

        #region Events

        /// <summary>
        /// Raised with the index of the player who chose; subscribing is optional, because the
        /// screen exits whether or not a handler is attached.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor automatically includes the standard "Enter=ok, ESC=cancel"
        /// usage text prompt.
        /// </summary>
        public MessageBoxScreen(ScreenManager screenManager, string message)
            : this(screenManager, message, true)
        { }


        /// <summary>
        /// Constructor lets the caller specify whether to include the standard
        /// "Enter=ok, ESC=cancel" usage text prompt.
        /// </summary>
        public MessageBoxScreen(ScreenManager screenManager, string message, bool includeUsageText)
            : base(screenManager)
        {
            if (includeUsageText)
            {
                this.message = message + "\n" + "Enter = Ok          ESC = Cancel";
            }
            else
            {
                this.message = message;
            }

            // Marked as a popup so that the screens beneath are still drawn, and Draw then darkens
            // them.
            IsPopup = true;

            // Short 0.2-second fades in and out; these drive TransitionAlpha, which Draw uses for
            // both the dimming and the colour.
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }


        /// <summary>
        /// Loads graphics content for this screen from the shared asset cache.
        /// </summary>
        public override void LoadContent()
        {
            // The texture comes from the shared AssetManager cache, not from a ContentManager.
            gradientTexture = AssetManager.GetTexture("gradient");
        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            ControlType controlType;
            // Select is tested first, so if select and cancel both register in the same frame, the
            // box is accepted; the reported control type is not used.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex, out controlType))
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                // The event is raised before ExitScreen, so handlers run while this screen has not
                // yet begun exiting.
                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Raise the cancelled event, then exit the message box.
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }


        #endregion

        #region Draw


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(message);
            // Example: a 1280x720 viewport and 400x60 text give a text position of (440, 330).
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // The background includes a border somewhat larger than the text itself.
            const int hPad = 32;
            const int vPad = 16;

            // For that example the panel is (408, 314, 464, 92): 32 pixels of padding on the left
            // and right and 16 above and below.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - hPad,
                                                          (int)textPosition.Y - vPad,
                                                          (int)textSize.X + hPad * 2,
                                                          (int)textSize.Y + vPad * 2);

            // Fade the popup alpha during transitions.
            Color color = Color.White * TransitionAlpha;

            spriteBatch.Begin();

            // Draw the background rectangle.
            spriteBatch.Draw(gradientTexture, backgroundRectangle, color);

            // Draw the message box text.
            spriteBatch.DrawString(font, message, textPosition, color);

            spriteBatch.End();
        }


        #endregion
    }
}
