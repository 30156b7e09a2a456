using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PoniesVsDragons.ParticleEngine;
using System.Xml.Serialization;
using System.Linq;

namespace PoniesVsDragons
{
    /// <summary>
    /// Entity that emits particles to the game world.  Modeled off of the MaterialUnit system where it is the Unit
    /// particles are attached to.
    /// </summary>
    class ParticleEmitterEntity
    {
        /// <summary>
        /// This nested class holds all the information
        /// for a regular emitter that does not rotate
        /// and is not delayed.
        /// </summary>
        private class StandardEmitter
        {
            /// <summary> The emitter itself </summary>
            public ParticleEmitter emitter;
            /// <summary> The desired amount of time the 
            /// emitter should be on. </summary>
            public TimeSpan timeToStop;
        }

        /// <summary>
        /// This nested class holds all the information
        /// for a rotating emitter.
        /// </summary>
        private class RotateEmitter
        {
            /// <summary> The emitter itself </summary>
            public ParticleEmitter emitter;
            /// <summary> The rate of change for the angle. </summary>
            public float rate;
            /// <summary> The current angle. </summary>
            public float angle;
            /// <summary> The rotating circle's radius. </summary>
            public float radius;
            /// <summary> The desired amount of time the
            /// emitter should be on.</summary>
            public TimeSpan timeToStop;
            /// <summary>
            /// Allows the radius to update in a cylindrical shape.
            /// This is called whenever the angle is >=180 degrees
            /// or <=0 degrees.
            /// </summary>
            public void UpdateRadius()
            {
                radius = -radius;
            }
            /// <summary>
            /// Allows the angle to update in motion to create the
            /// swirl effect. 
            /// </summary>
            public void UpdateAngle()
            {
                angle += rate;
            }
        }

        /// <summary>
        /// This nested class is for delayed emitters.
        /// Once the delay reaches 0.0 seconds, it acts
        /// as a normal emitter. 
        /// </summary>
        private class DelayedEmitter
        {
            /// <summary> The Particle Emitter itself. </summary>
            public ParticleEmitter emitter;
            /// <summary> How much time needs to pass for
            /// the emitter to turn on </summary>
            public TimeSpan delay;
            /// <summary> The desired amount of time the 
            /// emitter should be on.</summary>
            public TimeSpan timeToStop;
        }

        private Vector3 origin;
        private Vector3 position;
        private Vector3 velocity;
        private bool startExpiring;
        private bool expired;

        private TimeSpan timeToExpire;

        private List<ParticleSystem> particleSysList;
        private List<StandardEmitter> particleEmiListStandard;
        private List<RotateEmitter> particleEmiListRotate;
        private List<DelayedEmitter> particleEmiListDelayed;

        private bool isAttached;

        /// <summary>
        /// The full constructor, with position, angle, and speed values.
        /// </summary>
        /// <param name="position">Position in the game world.</param>
        /// <param name="facing">The direction the particle should play in.</param>
        /// <param name="speed">The particle system's speed.</param>
        public ParticleEmitterEntity(Vector3 position, float facing, float speed)
        {
            this.position = position;
            this.origin = position;
            this.velocity = new Vector3();

            this.velocity.X = (float)Math.Sin(facing) * speed;
            this.velocity.Z = (float)Math.Cos(facing) * speed;

            this.particleSysList = new List<ParticleSystem>();
            this.particleEmiListStandard = new List<StandardEmitter>();
            this.particleEmiListRotate = new List<RotateEmitter>();
            this.particleEmiListDelayed = new List<DelayedEmitter>();
        }

        /// <summary>
        /// The full constructor with position and velocity.
        /// </summary>
        /// <param name="position">Position in the game world.</param>
        /// <param name="velocity">The direction the particle should play in.</param>
        public ParticleEmitterEntity(Vector3 position, Vector3 velocity)
        {
            this.position = position;
            this.origin = position;
            this.velocity = velocity;

            this.particleSysList = new List<ParticleSystem>();
            this.particleEmiListStandard = new List<StandardEmitter>();
            this.particleEmiListRotate = new List<RotateEmitter>();
            this.particleEmiListDelayed = new List<DelayedEmitter>();
        }

        #region Emitter Creation Methods
        /// <summary>
        /// Add's a system that does not rotate and is not delayed.
        /// An example is the rocket smoke, which does all those at once.
        /// </summary>
        /// <param name="particleSys">The particle system.</param>
        /// <param name="pps">The number of particles per second desired.</param>
        /// <param name="timeToStop">How long the emitter should last.</param>
        public void AddSystemStandard(ParticleSystem particleSys, float pps, TimeSpan timeToStop)
        {
            particleSys.Initialize();
            particleSys.LoadContent();

            this.particleSysList.Add(particleSys);

            StandardEmitter emi = new StandardEmitter();
            emi.emitter = new ParticleEmitter(particleSys, pps, position);
            emi.timeToStop = timeToStop;

            this.particleEmiListStandard.Add(emi);

            if (particleSys.ParticleDuration > this.timeToExpire)
            {
                this.timeToExpire = particleSys.ParticleDuration;
            }
        }

        /// <summary>
        /// Add's a system that DOES rotate, but not delayed.
        /// An example is the rocket rotating on its x-axis
        /// as it flies.
        /// </summary>
        /// <param name="particleSys">The particle system.</param>
        /// <param name="pps">The number of particles per second desired.</param>
        /// <param name="radius">The radius of the circle.</param>
        /// <param name="rate">How fast its rotate.</param>
        /// <param name="initialAngle">The initial angle.</param>
        /// <param name="timeToStop">How long the emitter should last.</param>
        public void AddSystemRotate(ParticleSystem particleSys, float pps, float radius, float rate, float initialAngle, TimeSpan timeToStop)
        {
            particleSys.Initialize();
            particleSys.LoadContent();

            this.particleSysList.Add(particleSys);

            RotateEmitter emi = new RotateEmitter();
            emi.emitter = new ParticleEmitter(particleSys, pps, position);
            emi.angle = initialAngle;
            emi.rate = rate;
            emi.radius = radius;
            emi.timeToStop = timeToStop;

            this.particleEmiListRotate.Add(emi);

            if (particleSys.ParticleDuration > this.timeToExpire)
            {
                this.timeToExpire = particleSys.ParticleDuration;
            }
        }

        /// <summary>
        /// Add's a system that does not rotate, but IS delayed.
        /// Could be used as some sort of particle trail?
        /// </summary>
        /// <param name="particleSys">The particle system.</param>
        /// <param name="pps">The number of particles per second desired.</param>
        /// <param name="delay">How long until the emitter should start.</param>
        /// <param name="timeToStop">How long the emitter should last.</param>
        public void AddSystemDelayed(ParticleSystem particleSys, float pps, TimeSpan delay, TimeSpan timeToStop)
        {
            particleSys.Initialize();
            particleSys.LoadContent();

            this.particleSysList.Add(particleSys);

            DelayedEmitter emi = new DelayedEmitter();
            emi.emitter = new ParticleEmitter(particleSys, pps, position);
            emi.delay = delay;
            emi.timeToStop = timeToStop;

            this.particleEmiListDelayed.Add(emi);

            if (particleSys.ParticleDuration > this.timeToExpire)
            {
                this.timeToExpire = particleSys.ParticleDuration;
            }
        }
        #endregion

        #region Update Methods
        /// <summary>
        /// Updates the particle emitter's position.Timetolive, and emitters & systems.
        /// Uses the universal velocity for the emitter. 
        /// </summary>
        /// <param name="gameTime">Game time for the update</param>
        public void Update(GameTime gameTime)
        {
            if (this.particleEmiListStandard.Count == 0 && this.particleEmiListRotate.Count == 0 && this.particleEmiListDelayed.Count == 0)
            {
                this.startExpiring = true;
            }

            if (!this.isAttached)
            {
                position += velocity;
                foreach (ParticleSystem particleSys in this.particleSysList)
                {
                    particleSys.Update(gameTime);
                }
                foreach (StandardEmitter emi in this.particleEmiListStandard)
                {
                    emi.emitter.Update(gameTime, emi.emitter.Position + velocity);
                    emi.timeToStop -= gameTime.ElapsedGameTime;
                }
                foreach (RotateEmitter emi in this.particleEmiListRotate)
                {
                    emi.angle = emi.angle + emi.rate;
                    Vector3 newPos = new Vector3(position.X + emi.radius * (float)Math.Sin(emi.angle), position.Y, position.Z + (emi.radius * (float)Math.Cos(emi.angle)));
                    emi.emitter.Update(gameTime, newPos);
                    emi.timeToStop -= gameTime.ElapsedGameTime;
                }
                foreach (DelayedEmitter emi in this.particleEmiListDelayed)
                {
                    emi.delay -= gameTime.ElapsedGameTime;

                    if (emi.delay <= TimeSpan.Zero)
                    {
                        emi.emitter.Update(gameTime, emi.emitter.Position + velocity);
                        emi.timeToStop -= gameTime.ElapsedGameTime;
                    }
                }
            }
            else
            {
                foreach (ParticleSystem particleSys in this.particleSysList)
                {
                    particleSys.Update(gameTime);
                }
                foreach (StandardEmitter emi in this.particleEmiListStandard)
                {
                    emi.emitter.Update(gameTime, position);
                    emi.timeToStop -= gameTime.ElapsedGameTime;
                }
                foreach (RotateEmitter emi in this.particleEmiListRotate)
                {
                    emi.angle = emi.angle + emi.rate;
                    Vector3 newPos = new Vector3(position.X + emi.radius * (float)Math.Sin(emi.angle), position.Y, position.Z + (emi.radius * (float)Math.Cos(emi.angle)));
                    emi.emitter.Update(gameTime, newPos);
                    emi.timeToStop -= gameTime.ElapsedGameTime;
                }
                foreach (DelayedEmitter emi in this.particleEmiListDelayed)
                {
                    emi.delay -= gameTime.ElapsedGameTime;

                    if (emi.delay <= TimeSpan.Zero)
                    {
                        emi.emitter.Update(gameTime, position);
                        emi.timeToStop -= gameTime.ElapsedGameTime;
                    }
                }
            }
            this.particleEmiListStandard = this.particleEmiListStandard.Where(e => e.timeToStop >= TimeSpan.Zero).ToList();
            this.particleEmiListRotate = this.particleEmiListRotate.Where(e => e.timeToStop >= TimeSpan.Zero).ToList();
            this.particleEmiListDelayed = this.particleEmiListDelayed.Where(e => e.timeToStop >= TimeSpan.Zero).ToList();

            if (this.startExpiring)
            {
                this.timeToExpire -= gameTime.ElapsedGameTime;

                if (this.timeToExpire <= TimeSpan.Zero)
                {
                    this.expired = true;
                }

                foreach (StandardEmitter emi in this.particleEmiListStandard)
                {
                    emi.timeToStop = TimeSpan.Zero;
                }
                foreach (RotateEmitter emi in this.particleEmiListRotate)
                {
                    emi.timeToStop = TimeSpan.Zero;
                }
                foreach (DelayedEmitter emi in this.particleEmiListDelayed)
                {
                    emi.timeToStop = TimeSpan.Zero;
                }
            }
        }

        public void UpdatePosition(Vector3 position)
        {
            if (this.isAttached)
            {
                this.position = position;
            }
        }
        #endregion

        /// <summary>
        /// Draws the particles.
        /// </summary>
        /// <param name="gameTime">Game time for the update</param>
        /// <param name="camera">Use this to adjust view/projection.</param>
        public void Draw(GameTime gameTime, Camera camera)
        {
            foreach (ParticleSystem particleSys in this.particleSysList)
            {
                particleSys.SetCamera(camera.View, camera.Projection);
                particleSys.Draw(gameTime);
            }
        }

        #region Properties
        /// <summary>
        /// Gets / sets the expired boolean.
        /// </summary>
        public bool Expired
        {
            get { return expired; }
            set { expired = value; }
        }

        /// <summary>
        /// Gets / sets the start expiring boolean.
        /// </summary>
        public bool StartExpiring
        {
            get { return startExpiring; }
            set { startExpiring = value; }
        }

        /// <summary>
        /// Gets / sets the superficial IS ATTACHED value.
        /// </summary>
        public bool IsAttached
        {
            get { return isAttached; }
            set { isAttached = value; }
        }
        #endregion
    }
}
