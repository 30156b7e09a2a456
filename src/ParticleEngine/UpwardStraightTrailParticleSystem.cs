/*
 * Configures a column of particles that rise straight up at a fixed speed, slow under gravity and
 * shrink as they fade, forming a trail. The constructors only store scale, tint, fade duration and
 * blend state. InitializeSettings hands these values to the settings of the base ParticleSystem.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PoniesVsDragons.ParticleEngine
{
    class UpwardStraightTrailParticleSystem : ParticleSystem
    {
        private float scale;
        private Color tint;
        private TimeSpan fadeDuration;
        private BlendState blendState;

        /// <summary>
        /// Defaults: scale 1, white tint, a five-second fade and non-premultiplied blending.
        /// </summary>
        public UpwardStraightTrailParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture)
            : base(graphics, effect, texture)
        {
            scale = 1f;
            tint = Color.White;
            fadeDuration = TimeSpan.FromSeconds(5);
            blendState = BlendState.NonPremultiplied;
        }

        public UpwardStraightTrailParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            tint = Color.White;
            fadeDuration = TimeSpan.FromSeconds(5);
            blendState = BlendState.NonPremultiplied;
        }

        public UpwardStraightTrailParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            tint = Color.White;
            this.fadeDuration = fadeDuration;
            blendState = BlendState.NonPremultiplied;
        }

        public UpwardStraightTrailParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration, Color tint)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            this.tint = tint;
            this.fadeDuration = fadeDuration;
            blendState = BlendState.NonPremultiplied;
        }

        public UpwardStraightTrailParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture,
            float scale, TimeSpan fadeDuration, Color tint, BlendState blendState)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            this.tint = tint;
            this.fadeDuration = fadeDuration;
            this.blendState = blendState;
        }

        public UpwardStraightTrailParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture,
            float scale, TimeSpan fadeDuration, BlendState blendState)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            tint = Color.White;
            this.fadeDuration = fadeDuration;
            this.blendState = blendState;
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            // Horizontal velocity and duration randomness are not set here, so they keep whatever
            // values the settings object already holds.
            settings.MaxParticles = 100;

            settings.Duration = fadeDuration;

            // Min and max are equal, so every particle starts rising at 200 whatever the scale;
            // gravity of -60 then pulls it back down.
            settings.MinVerticalVelocity = 200;
            settings.MaxVerticalVelocity = 200;

            settings.Gravity = new Vector3(0, -60, 0);

            // Replaces the tint's alpha with 225, whatever alpha the caller passed.
            tint.A = 225;
            settings.MinColor = tint;
            settings.MaxColor = tint;

            // Sizes have no random range: with scale 2 every particle starts at 300 and ends at
            // 100.
            settings.MinStartSize = scale * 150;
            settings.MaxStartSize = scale * 150;

            settings.MinEndSize = scale * 50;
            settings.MaxEndSize = scale * 50;

            settings.BlendState = blendState;
        }
    }
}
