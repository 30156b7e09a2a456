/*
 * Full-screen menu backdrop that loads one texture through its own content manager and draws it
 * stretched over the viewport, fading it in and out over half a second each way.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PoniesVsDragons.GameStateManagement
{
	class BackgroundScreen : GameScreen
	{
		ContentManager content;
        Texture2D backgroundTexture;

		public BackgroundScreen(ScreenManager screenManager)
			: base(screenManager)
		{
			TransitionOnTime = TimeSpan.FromSeconds(0.5);
			TransitionOffTime = TimeSpan.FromSeconds(0.5);
		}

		public override void LoadContent()
		{
			// The content manager is created only once, so a repeated LoadContent reuses it, and
			// UnloadContent frees everything loaded through it.
			if (content == null)
			{
				content = new ContentManager(ScreenManager.Game.Services, "Content");
			}
			backgroundTexture = content.Load<Texture2D>(@"Textures\background");
		}

		public override void UnloadContent()
		{
			content.Unload();
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus,
													   bool coveredByOtherScreen)
		{
			// Passing false for covered means the base update never treats this backdrop as
			// covered by the screens drawn over it.
			base.Update(gameTime, otherScreenHasFocus, false);
		}


		public override void Draw(GameTime gameTime)
		{
			SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
			Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
			Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

			// Fade the brightness of the background texture based on our transition
			// progress, which is stored in the TransitionAlpha property.
			spriteBatch.Begin();
            // Putting the same value in all three channels darkens the image towards black rather
            // than making it transparent.
            spriteBatch.Draw(backgroundTexture, fullscreen,
                             new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
			spriteBatch.End();
		}
	}
}
