/*
 * Spawns particles into a particle system at a steady rate while a source moves, spreading them
 * along the path between the last and new positions. Update must be called once per frame; unused
 * time carries over between calls so the rate holds whatever the frame length.
 */
using System;
using Microsoft.Xna.Framework;

namespace PoniesVsDragons.ParticleEngine
{
    public class ParticleEmitter
    {
        ParticleSystem particleSystem;
        /// <summary>
        /// Seconds per particle, so a rate of 20 gives 0.05.
        /// </summary>
        float timeBetweenParticles;

        Vector3 previousPosition;

        float timeLeftOver;

        public ParticleEmitter(ParticleSystem particleSystem, float particlesPerSecond, Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;
            timeBetweenParticles = 1.0f / particlesPerSecond;
            previousPosition = initialPosition;
        }

        public void Update(GameTime gameTime, Vector3 newPosition)
        {
            if (gameTime == null)
                throw new ArgumentNullException("gameTime");

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (dt > 0)
            {
                Vector3 velocity = (newPosition - previousPosition) / dt;

                // Work out how much time has passed since the previous update.
                float timeToSpend = timeLeftOver + dt;
                // Starts negative so the first particle lands where last frame's leftover time
                // places it: spacing 0.05, leftover 0.04, dt 0.016 gives one particle at
                // currentTime 0.01, mu 0.625, leaving 0.006.
                float currentTime = -timeLeftOver;

                while (timeToSpend > timeBetweenParticles)
                {
                    currentTime += timeBetweenParticles;
                    timeToSpend -= timeBetweenParticles;

                    float mu = currentTime / dt;

                    Vector3 position = Vector3.Lerp(
                        previousPosition, newPosition, mu);

                    particleSystem.AddParticle(position, velocity);
                }

                // Store any time we didn't use, so it can be part of the next update.
                timeLeftOver = timeToSpend;
            }

            previousPosition = newPosition;
        }

        public Vector3 Position
        {
            get { return previousPosition; }
        }
    }
}
