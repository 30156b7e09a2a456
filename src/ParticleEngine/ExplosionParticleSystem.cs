/*
 * Configures a burst of particles that fly outward and upward and settle under light gravity. One
 * scale factor sets speeds and sizes, so the same effect can be used at different sizes. The
 * constructors only store scale, tint, fade duration and blend state, and InitializeSettings
 * copies them into the settings of the base ParticleSystem.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PoniesVsDragons.ParticleEngine
{
    class ExplosionParticleSystem : ParticleSystem
    {
        /// <summary>
        /// Multiplier for horizontal and vertical speed and for start and end size; gravity is not
        /// scaled.
        /// </summary>
        private float scale;
        private Color tint;
        private TimeSpan fadeDuration;
        private BlendState blendState;
        
        /// <summary>
        /// Defaults used when an argument is left out: scale 1, white tint, a one-second fade and
        /// non-premultiplied blending.
        /// </summary>
        public ExplosionParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture)
            : base(graphics, effect, texture)
        {
            scale = 1f;
            tint = Color.White;
            fadeDuration = TimeSpan.FromSeconds(1);
            blendState = BlendState.NonPremultiplied;
        }

        public ExplosionParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            tint = Color.White;
            fadeDuration = TimeSpan.FromSeconds(1);
            blendState = BlendState.NonPremultiplied;
        }

        public ExplosionParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            tint = Color.White;
            this.fadeDuration = fadeDuration;
            blendState = BlendState.NonPremultiplied;
        }

        public ExplosionParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration, Color tint)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            this.tint = tint;
            this.fadeDuration = fadeDuration;
            blendState = BlendState.NonPremultiplied;
        }

        public ExplosionParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale,
            TimeSpan fadeDuration, Color tint, BlendState blendState)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            this.tint = tint;
            this.fadeDuration = fadeDuration;
            this.blendState = blendState;
        }

        public ExplosionParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale,
            TimeSpan fadeDuration, BlendState blendState)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            tint = Color.White;
            this.fadeDuration = fadeDuration;
            this.blendState = blendState;
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.MaxParticles = 100;

            settings.Duration = fadeDuration;
            settings.DurationRandomness = .25f;

            // Example: scale 0.5 gives horizontal speeds of 110 to 130 and vertical speeds of 0 to
            // 150, with start sizes of 50 to 62.5 and end sizes of 37.5 to 50.
            settings.MinHorizontalVelocity = scale * 220;
            settings.MaxHorizontalVelocity = scale * 260;

            settings.MinVerticalVelocity = scale * 0;
            settings.MaxVerticalVelocity = scale * 300;

            settings.Gravity = new Vector3(0, -25, 0);

            // Overwrites the alpha of the stored tint, so any alpha in a tint passed to the
            // constructor is lost and particles always use 200 out of 255; min and max colour are
            // equal, so there is no colour variation.
            tint.A = 200;
            settings.MinColor = tint;
            settings.MaxColor = tint;

            settings.MinStartSize = scale * 100;
            settings.MaxStartSize = scale * 125;

            settings.MinEndSize = scale * 75;
            settings.MaxEndSize = scale * 100;

            settings.BlendState = blendState;
        }
    }
}
