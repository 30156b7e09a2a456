/*
 * Sets up a particle system whose size, speed, fade time, colour and blending are chosen per
 * instance. The constructors only store these values, defaulting to scale 1, a one-second fade,
 * white and additive blending. InitializeSettings then turns the stored values into the base
 * system's particle settings.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PoniesVsDragons.ParticleEngine
{
    class BurnParticleSystem : ParticleSystem
    {
        /// <summary>
        /// Multiplies every speed and size below, so 0.5 halves both the velocity ranges and the
        /// particle sizes.
        /// </summary>
        private float scale;
        private Color tint;
        private TimeSpan fadeDuration;
        private BlendState blendState;

        public BurnParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture)
            : base(graphics, effect, texture)
        {
            this.scale = 1.0f;
            this.tint = Color.White;
            this.fadeDuration = TimeSpan.FromSeconds(1);
            this.blendState = BlendState.Additive;
        }

        public BurnParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            this.tint = Color.White;
            this.fadeDuration = TimeSpan.FromSeconds(1);
            this.blendState = BlendState.Additive;
        }
        public BurnParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            this.tint = Color.White;
            this.fadeDuration = fadeDuration;
            this.blendState = BlendState.Additive;
        }

        public BurnParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration, Color tint)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            this.tint = tint;
            this.fadeDuration = fadeDuration;
            this.blendState = BlendState.Additive;
        }
        public BurnParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration, Color tint, BlendState blendState)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            this.tint = tint;
            this.fadeDuration = fadeDuration;
            this.blendState = blendState;
        }
        public BurnParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration, BlendState blendState)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            this.tint = Color.White;
            this.fadeDuration = fadeDuration;
            this.blendState = blendState;
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            // At most 100 particles live at once, and lifetimes vary around fadeDuration by a
            // randomness factor of 0.25.
            settings.MaxParticles = 100;

            settings.Duration = fadeDuration;

            settings.DurationRandomness = 0.25f;
            settings.EndVelocity = 0.0f;

            // Horizontal speed runs from 50·scale to 100·scale, so scale 2 gives 100 to 200.
            settings.MinHorizontalVelocity = this.scale * 50.0f;
            settings.MaxHorizontalVelocity = this.scale * 100.0f;

            // Vertical speed may start slightly downward at -5·scale but mostly rises, up to
            // 80·scale.
            settings.MinVerticalVelocity = this.scale * -5.0f;
            settings.MaxVerticalVelocity = this.scale * 80.0f;

            // Positive Y gravity pushes particles upward over their life.
            settings.Gravity = new Vector3(0, 20, 0);
            // Overwrites the stored tint's alpha with 200 whatever the constructor was given, and
            // the same partly transparent colour is used for both colour limits.
            this.tint.A = 200;
            settings.MinColor = tint;
            settings.MaxColor = tint;

            // Particles start between 100 and 400 times scale in size and end between 25 and 100
            // times scale.
            settings.MinStartSize = this.scale * 100.0f;
            settings.MaxStartSize = this.scale * 400.0f;

            settings.MinEndSize = this.scale * 25.0f;
            settings.MaxEndSize = this.scale * 100.0f;
            settings.BlendState = this.blendState;
        }
    }
}
