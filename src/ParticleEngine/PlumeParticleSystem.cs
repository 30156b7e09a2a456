/*
 * Configures a particle system that sprays a short-lived plume, spreading mostly sideways from the
 * emitter and slowing to a stop. Scale, lifetime, tint and blend mode are chosen at construction.
 * The constructors store these values, defaulting to scale 1, white, one second and
 * non-premultiplied blending. InitializeSettings scales every velocity and size range by scale.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PoniesVsDragons.ParticleEngine
{
    class PlumeParticleSystem : ParticleSystem
    {
        private float scale;
        private Color tint;
        private TimeSpan fadeDuration;
        private BlendState blendState;


        public PlumeParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture)
            : base(graphics, effect, texture)
        {
            scale = 1.0f;
            tint = Color.White;
            fadeDuration = TimeSpan.FromSeconds(1);
            blendState = BlendState.NonPremultiplied;
        }

        public PlumeParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            tint = Color.White;
            fadeDuration = TimeSpan.FromSeconds(1);
            blendState = BlendState.NonPremultiplied;
        }

        public PlumeParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            tint = Color.White;
            this.fadeDuration = fadeDuration;
            blendState = BlendState.NonPremultiplied;
        }

        public PlumeParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration, Color tint)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            this.tint = tint;
            this.fadeDuration = fadeDuration;
            blendState = BlendState.NonPremultiplied;
        }

        public PlumeParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration,
            Color tint, BlendState blendState) : base(graphics, effect, texture)
        {
            this.scale = scale;
            this.tint = tint;
            this.fadeDuration = fadeDuration;
            this.blendState = blendState;
        }

        public PlumeParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration, BlendState blendState) : base(graphics, effect, texture)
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

            // Lifetime varies only slightly around fadeDuration, unlike the upward trail, which
            // uses 1.
            settings.DurationRandomness = 0.25f;

            // Zero makes particles slow down as they animate, so the plume spreads quickly and
            // then settles.
            settings.EndVelocity = 0.0f;

            // The ranges are wide so each particle gets its own speed and size; with scale 0.5,
            // horizontal speed falls in 10 to 75, vertical in -2.5 to 2.5, start size in 12.5 to
            // 25 and end size in 50 to 200.
            settings.MinHorizontalVelocity = scale * 20;
            settings.MaxHorizontalVelocity = scale * 150;


            settings.MinVerticalVelocity = scale * -5;
            settings.MaxVerticalVelocity = scale * 5;


            // Calculate the color (and alpha initialleft!))
            tint.A = 200;
            // The alpha of 200 set above overrides the constructor tint's alpha, so a passed color
            // contributes only its RGB.
            settings.MinColor = tint;
            settings.MaxColor = tint;


            settings.MinStartSize = scale * 25;
            settings.MaxStartSize = scale * 50;


            settings.MinEndSize = scale * 100;
            settings.MaxEndSize =  scale * 400;

            settings.BlendState = blendState;

        }
    }
}
