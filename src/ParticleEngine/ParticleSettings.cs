/*
 * Holds plain public fields that describe a particle system's look and motion; derived systems
 * overwrite them in InitializeSettings, and any field they leave alone keeps the default set here.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PoniesVsDragons.ParticleEngine
{
    /// <summary>
    /// Settings class controls the appearance and animation of a particle system.
    /// </summary>
    public class ParticleSettings
    {
        // Maximum number of particles that can be displayed at one time.
        public int MaxParticles = 100;

        // How long should each particle live?
        public TimeSpan Duration = TimeSpan.FromSeconds(1);

        // If greater than zero, some particles will last a shorter time than others.
        public float DurationRandomness;

        // Controls how much particles are affected by the velocity of the object
        // that created them.
        public float EmitterVelocitySensitivity;

        // Range of values controlling the particle velocity in the X direction.
        // Values are chosen randomly, with the min and max specified here.
        public float MinHorizontalVelocity;
        /// <summary>
        /// Setting Min and Max equal, as the upward trail does, gives every particle the same
        /// horizontal speed.
        /// </summary>
        public float MaxHorizontalVelocity;

        // Range of values controlling the particle velocity in the Y direction.
        public float MinVerticalVelocity;
        public float MaxVerticalVelocity;

        // Direction and strength of the gravity effect. Note that this can point in any
        // direction, not just down!
        public Vector3 Gravity = Vector3.Zero;

        // Controls how the particle velocity will change during their lifetime. If set
        // to 1, particles will keep going at the same speed as when they were created.
        // If set to 0, particles will slow down as they animate. If set to 2, particles
        // will increase their velocity over time.
        public float EndVelocity = 1;

        // Range of values controlling how fast the particles rotate. Again, if both
        // these values are zero, the particles will not rotate. If they are negative,
        // it will rotate counterclockwise.
        public float MinRotateSpeed;
        /// <summary>
        /// Both default to zero, so particles do not rotate unless a system sets them, as the
        /// upward trail does with -1 to 1.
        /// </summary>
        public float MaxRotateSpeed;

        // Range of values controlling the particle color and alpha.
        public Color MinColor = Color.White;
        /// <summary>
        /// Setting both colors to the same value removes color variation between particles.
        /// </summary>
        public Color MaxColor = Color.White;

        // Range of values controlling the particle sizes when first created.
        public float MinStartSize = 100;
        /// <summary>
        /// Both start sizes default to 100, the same as the end sizes, so unless a system changes
        /// them, start and end sizes are equal.
        /// </summary>
        public float MaxStartSize = 100;

        /// <summary>
        /// Range for particle sizes at the end of their life, paired with the start sizes above.
        /// </summary>
        public float MinEndSize = 100;
        public float MaxEndSize = 100;

        // Alpha blending settings.
        public BlendState BlendState = BlendState.NonPremultiplied;
    }
}
