/*
 * Configures a burst-style particle system whose particles spray outward and upward and fall under
 * gravity. Each constructor overload fills whichever of scale, tint, fade duration and blend state
 * it is not given with white, one second, scale 1 and NonPremultiplied. InitializeSettings copies
 * these into the base class's ParticleSettings, where scale multiplies the horizontal speeds and
 * the particle sizes and the other values are fixed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PoniesVsDragons.ParticleEngine
{
    class FountainParticleSystem : ParticleSystem
    {
        private float scale;
        private Color tint;
        private TimeSpan fadeDuration;
        private BlendState blendState;

        public FountainParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture)
            : base(graphics, effect, texture) {
                scale = 1.0f;
                tint = Color.White;
                fadeDuration = TimeSpan.FromSeconds(1.0);
                blendState = BlendState.NonPremultiplied;
        }

        public FountainParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale)
            : base(graphics, effect, texture) {
                this.scale = scale;
                tint = Color.White;
                fadeDuration = TimeSpan.FromSeconds(1.0);
                blendState = BlendState.NonPremultiplied;
        }

        public FountainParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration)
            : base(graphics, effect, texture) {
                this.scale = scale;
                tint = Color.White;
                this.fadeDuration = fadeDuration;
                blendState = BlendState.NonPremultiplied;
        }

        public FountainParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration, Color tint)
            : base(graphics, effect, texture) {
                this.scale = scale;
                this.tint = tint;
                this.fadeDuration = fadeDuration;
                blendState = BlendState.NonPremultiplied;
        }

        public FountainParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration, Color tint, BlendState blendState)
            : base(graphics, effect, texture) {
                this.scale = scale;
                this.tint = tint;
                this.fadeDuration = fadeDuration;
                this.blendState = blendState;
        }

        public FountainParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration, BlendState blendState)
            : base(graphics, effect, texture) {
                this.scale = scale;
                tint = Color.White;
                this.fadeDuration = fadeDuration;
                this.blendState = blendState;
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            // The particle cap is fixed at 100.
            settings.MaxParticles = 100;
            settings.Duration = fadeDuration;
            // A randomness of 0.25 lets individual lifetimes vary around fadeDuration.
            settings.DurationRandomness = 0.25f;
            settings.EndVelocity = 0.25f;
            // Horizontal spread grows with scale; at scale 0.5 the speed range is 110 to 230,
            // while vertical speed stays 150 to 300.
            settings.MinHorizontalVelocity = scale * 220;
            settings.MaxHorizontalVelocity = scale * 460;
            settings.MinVerticalVelocity = 150;
            settings.MaxVerticalVelocity = 300;
            // A small downward pull makes the particles arc back down.
            settings.Gravity = new Vector3(0, -30, 0);
            // Forces alpha to 200 whatever the caller's tint had, and also changes the stored
            // field.
            tint.A = 200;
            // The same tint for MinColor and MaxColor gives every particle one color.
            settings.MinColor = tint;
            settings.MaxColor = tint;
            // Particles shrink over their life; at scale 1 they start at 100 to 400 and end at 25
            // to 100.
            settings.MinStartSize = scale * 100;
            settings.MaxStartSize = scale * 400;
            settings.MinEndSize = scale * 25;
            settings.MaxEndSize = scale * 100;
            settings.BlendState = blendState;
        }
    }
}
