/*
 * Configures a particle system whose particles drift up and sideways from the emitter and grow
 * large as they fade. Scale, lifetime, tint and blend mode are chosen at construction. The
 * constructors only store these four values in fields, with defaults of scale 1, white tint, five
 * seconds and non-premultiplied blending for any that are left out. InitializeSettings then turns
 * them into ParticleSettings values, multiplying every speed and size by scale.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PoniesVsDragons.ParticleEngine
{
    class UpwardTrailParticleSystem : ParticleSystem
    {
        /// <summary>
        /// Multiplier applied to every velocity and size in InitializeSettings; for example, scale
        /// 2 gives horizontal speed 20, vertical speed 40 and start size 40.
        /// </summary>
        private float scale;
        private Color tint;
        /// <summary>
        /// Becomes each particle's Duration; because DurationRandomness is 1 in InitializeSettings,
        /// some particles last a shorter time than this.
        /// </summary>
        private TimeSpan fadeDuration;
        private BlendState blendState;
        
        
        public UpwardTrailParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture) : base(graphics,effect,texture)
        {
            scale = 1.0f;
            tint = Color.White;
            fadeDuration = TimeSpan.FromSeconds(5);
            blendState = BlendState.NonPremultiplied;
        }

        public UpwardTrailParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale) : base(graphics,effect,texture)
        {
            this.scale = scale;
            tint = Color.White;
            fadeDuration = TimeSpan.FromSeconds(5);
            blendState = BlendState.NonPremultiplied;
        }

        public UpwardTrailParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration) : base(graphics,effect,texture)
        {
            this.scale = scale;
            tint = Color.White;
            this.fadeDuration = fadeDuration;
            blendState = BlendState.NonPremultiplied;
        }

        public UpwardTrailParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration,Color tint) : base(graphics,effect,texture)
        {
            this.scale = scale;
            this.tint = tint;
            this.fadeDuration = fadeDuration;
            blendState = BlendState.NonPremultiplied;
        }

        public UpwardTrailParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration, Color tint, BlendState blendState) : base(graphics,effect,texture)
        {
            this.scale = scale;
            this.tint = tint;
            this.fadeDuration = fadeDuration;
            this.blendState = blendState;
        }

        public UpwardTrailParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture, float scale, TimeSpan fadeDuration, BlendState blendState) : base(graphics,effect,texture)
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

            settings.DurationRandomness = 1;
            
            settings.MinHorizontalVelocity =  scale * 10;
            settings.MaxHorizontalVelocity = scale * 10;


            settings.MinVerticalVelocity = scale * 20;
            settings.MaxVerticalVelocity = scale * 20;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            // Set gravity upside down, so the flames will 'fall' upward.
            settings.Gravity = new Vector3(-40, 50, 40);

            // Calculate the color (and alpha initialleft!))
            tint.A = 225;
            // The alpha of 225 set just above replaces whatever alpha the constructor's tint
            // carried, so only its RGB survives; Min and Max are equal, so every particle gets the
            // same color.
            settings.MinColor = tint;
            settings.MaxColor = tint;


            settings.MinStartSize = scale * 20;
            settings.MaxStartSize = scale * 20;


            // End sizes are scale times 200 to 250, ten or more times the start size, so particles
            // swell as they rise.
            settings.MinEndSize = scale * 250;
            settings.MaxEndSize = scale * 200;
            
            
            settings.BlendState = blendState;

        }
    }
}
