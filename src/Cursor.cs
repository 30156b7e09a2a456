/*
 * Draws an on-screen cursor that follows the mouse, raises left, right or middle click events when
 * a button goes down, and turns the cursor position into a world-space picking ray. Update reads
 * the mouse once per frame after keeping the previous frame's state, so it can tell new presses
 * from held ones, and fires at most one click event. LoadContent must run before Draw or
 * CalculateCursorRay, because it creates the sprite batch and loads the texture. A gamepad path
 * can also move the position with the left stick or D-pad, at a fixed speed and clamped to the
 * viewport.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons
{
    public class CursorEventArgs : EventArgs
    {
        public CursorEventArgs()
        {
        }
    }
    public class Cursor : DrawableGameComponent
    {
        const float CursorSpeed = 400;
        SpriteBatch spriteBatch;
        Texture2D cursorTexture;
        Vector2 textureCenter;

        /// <summary>
        /// lastMouseState is the state kept from the previous Update; both start as defaults with
        /// every button released.
        /// </summary>
        MouseState currentMouseState, lastMouseState;

        Vector2 position;
        public Vector2 Position { get { return position; } }

        public delegate void CursorEventHandler(object sender, CursorEventArgs e);

        public int WheelValue
        {
            get
            {
                return currentMouseState.ScrollWheelValue - lastMouseState.ScrollWheelValue;
            }
        }

        /// <summary>
        /// This event is fired every time the Cursor detects a left click on the screen
        /// </summary>
        public event CursorEventHandler LeftClick;
        /// <summary>
        /// This is Fired every time the Cursor detects a right click on the screen
        /// </summary>
        public event CursorEventHandler RightClick;
        /// <summary>
        /// This is fired every time the Cursor detects a middle click on the screen
        /// </summary>
        public event CursorEventHandler MiddleClick;

        public Cursor(Game game) : base(game)
		{
        }

        protected override void LoadContent()
        {
            cursorTexture = Game.Content.Load<Texture2D>("Textures\\cursor");
            // Integer division rounds down, so a 33 by 33 texture gets its origin at (16, 16).
            textureCenter = new Vector2(cursorTexture.Width / 2, cursorTexture.Height / 2);

            spriteBatch = new SpriteBatch(GraphicsDevice);
            Viewport viewport = GraphicsDevice.Viewport;
            // Starts at the viewport center, for example (640, 360) for a 1280 by 720 viewport at
            // the origin. The first Update then replaces it with the mouse position.
            position.X = viewport.X + (viewport.Width / 2);
            position.Y = viewport.Y + (viewport.Height / 2);

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {

            UpdateWindowsInput();

        }
        private void UpdateGamePadInput(GameTime gameTime)
        {
            GamePadState gamepad = GamePad.GetState(PlayerIndex.One);

            Vector2 movement = gamepad.ThumbSticks.Left;
            // Stick Y is positive when pushed up while screen Y grows downward, so the sign is
            // flipped.
            movement.Y *= -1;

            // A pressed D-pad direction overrides the stick on that axis with a full push.
            if (gamepad.DPad.Up == ButtonState.Pressed)
                movement.Y = -1;
            if (gamepad.DPad.Down == ButtonState.Pressed)
                movement.Y = 1;
            if (gamepad.DPad.Left == ButtonState.Pressed)
                movement.X = -1;
            if (gamepad.DPad.Right == ButtonState.Pressed)
                movement.X = 1;

            // Normalizing keeps diagonal moves as fast as straight ones, and the zero check avoids
            // normalizing a zero-length vector, which would give NaN.
            if (movement != Vector2.Zero)
                movement.Normalize();

            // Speed is in pixels per second scaled by frame time. For example, 400 multiplied by
            // about 0.0167 seconds at 60 frames per second moves about 6.7 pixels.
            position += movement * CursorSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;

            Viewport viewport = GraphicsDevice.Viewport;
            // Clamping keeps the cursor inside the viewport, including its right and bottom edges.
            position.X = MathHelper.Clamp(position.X, viewport.X, viewport.X + viewport.Width);
            position.Y = MathHelper.Clamp(position.Y, viewport.Y, viewport.Y + viewport.Height);
        }

        private void UpdateWindowsInput()
        {
            {
                // The state read by the previous Update becomes the last one only now, so WheelValue
                // and the click checks compare this frame with the one before.
                lastMouseState = currentMouseState;
                currentMouseState = Mouse.GetState();

                position.X = currentMouseState.X;
                position.Y = currentMouseState.Y;
                // Only one event fires per Update, in the order left, right, middle. A right or
                // middle press that starts in the same Update as a left press raises no event,
                // because the saved state then already shows it down.
                if (currentMouseState.LeftButton == ButtonState.Pressed &&
                    lastMouseState.LeftButton == ButtonState.Released)
                {
                    // The null check skips raising the event when nothing has subscribed.
                    if (LeftClick != null)
                        LeftClick(this, new CursorEventArgs());
                }
                else if (currentMouseState.RightButton == ButtonState.Pressed &&
                    lastMouseState.RightButton == ButtonState.Released)
                {
                    if (RightClick != null)
                        RightClick(this, new CursorEventArgs());
                }
                else if (currentMouseState.MiddleButton == ButtonState.Pressed &&
                    lastMouseState.MiddleButton == ButtonState.Released)
                {
                    if (MiddleClick != null)
                        MiddleClick(this, new CursorEventArgs());

                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            // Using textureCenter as the origin centers the texture on Position rather than
            // putting its top-left corner there.
            spriteBatch.Draw(cursorTexture, Position, null, Color.White, 0f,
                textureCenter, 1f, SpriteEffects.None, 0);
            spriteBatch.End();
        }
        
        public void SetCursorTexture(Texture2D texture)
        {
            cursorTexture = texture;
            // A zero origin puts the new texture's top-left corner at the cursor position instead
            // of centering it.
            textureCenter = Vector2.Zero;
        }

        public Ray CalculateCursorRay(Matrix projectionMatrix, Matrix viewMatrix)
        {
            // Depth 0 and 1 are the near and far planes of the viewport, so the two unprojected
            // points lie on one line of sight through the cursor pixel.
            Vector3 nearPoint = new Vector3(Position, 0);
            Vector3 farPoint = new Vector3(Position, 1);

            Vector3 nearPointWorld = GraphicsDevice.Viewport.Unproject
                (nearPoint, projectionMatrix, viewMatrix, Matrix.Identity);

            Vector3 farPointWorld = GraphicsDevice.Viewport.Unproject
                (farPoint, projectionMatrix, viewMatrix, Matrix.Identity);

            // The ray starts on the near plane and points toward the far plane with unit length;
            // the identity world matrix means the points come out in world space.
            Vector3 direction = farPointWorld - nearPointWorld;
            direction.Normalize();

            return new Ray(nearPointWorld, direction);
        }
    }
}
