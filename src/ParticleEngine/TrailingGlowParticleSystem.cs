/*
 * Configures a glow particle system meant to trail behind moving objects. Particles keep uniform
 * sizes, stay in place (end velocity 0) and spin slowly. The constructor overloads fill missing
 * scale, tint, fade duration and blend state with 1, white, one second and Additive.
 * InitializeSettings copies these into ParticleSettings; scale sets the start and end sizes.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons.ParticleEngine
{
    class TrailingGlowParticleSystem : ParticleSystem
    {
        private float scale;
        private Color tint;
        private TimeSpan fadeDuration;
        private BlendState blendState;

        public TrailingGlowParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture)
            : base(graphics, effect, texture)
        {
            scale = 1.0f;
            tint = Color.White;
            fadeDuration = TimeSpan.FromSeconds(1.0);
            blendState = BlendState.Additive;
        }

        public TrailingGlowParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            tint = Color.White;
            fadeDuration = TimeSpan.FromSeconds(1.0);
            blendState = BlendState.Additive;
        }

        public TrailingGlowParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            tint = Color.White;
            this.fadeDuration = fadeDuration;
            blendState = BlendState.Additive;
        }

        public TrailingGlowParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration, Color tint)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            this.tint = tint;
            this.fadeDuration = fadeDuration;
            blendState = BlendState.Additive;
        }

        public TrailingGlowParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration, Color tint, BlendState blendState)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            this.tint = tint;
            this.fadeDuration = fadeDuration;
            this.blendState = blendState;
        }

        public TrailingGlowParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration, BlendState blendState)
            : base(graphics, effect, texture)
        {
            this.scale = scale;
            tint = Color.White;
            this.fadeDuration = fadeDuration;
            this.blendState = blendState;
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            // Allows up to 500 live particles, five times the fountain system's cap.
            settings.MaxParticles = 500;
            settings.Duration = fadeDuration;
            // No velocity ranges are set here, so only EndVelocity 0 and the rotation limits shape
            // the motion.
            settings.EndVelocity = 0;
            // Each particle spins at a random rate between -1 and 1.
            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            // Forces alpha to 225, overriding the caller's tint alpha and changing the stored
            // field.
            tint.A = 225;

            settings.MinColor = tint;
            settings.MaxColor = tint;

            // Equal min and max sizes give every particle the same size; at scale 1 each goes from
            // 300 down to 100.
            settings.MinStartSize = scale * 300;
            settings.MaxStartSize = scale * 300;
            settings.MinEndSize = scale * 100;
            settings.MaxEndSize = scale * 100;
            settings.BlendState = blendState;
        }
    }
}
