/*
 * Base of every particle system: GPU-animated billboards. A particle is four vertices holding only
 * its birth state (position, velocity, random values, birth time); the effect works out its
 * position, size, rotation and colour from its age. Particles live in a ring buffer split into
 * four ranges that follow each other around the ring: active (uploaded and drawn), new (added
 * since the last draw, not yet uploaded), free, and retired (past their duration, held back for a
 * few drawn frames so the GPU is done with them before they are reused). When the ring is full,
 * new particles are dropped.
 * The one particle effect is shared by every system, so each system applies all its parameters
 * when it draws. Subclasses store their own values in their constructors and turn them into
 * settings in InitializeSettings, which Initialize calls.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace PoniesVsDragons.ParticleEngine
{
    /// <summary>
    /// A set of particles drawn with one texture, one set of settings and one blend state.
    /// </summary>
    public abstract class ParticleSystem
    {
        #region Fields

        /// <summary>
        /// Retired particles are freed only after this many draws, so the GPU has finished with
        /// them before their slots are rewritten.
        /// </summary>
        private const int RETIRED_DRAWS_BEFORE_FREE = 3;

        /// <summary>
        /// One index buffer per device and capacity, shared by every system of that capacity.
        /// </summary>
        private static readonly Dictionary<Tuple<GraphicsDevice, int>, IndexBuffer> sharedIndexBuffers =
            new Dictionary<Tuple<GraphicsDevice, int>, IndexBuffer>();

        private static readonly Random random = new Random();

        private readonly GraphicsDevice graphicsDevice;
        private readonly Effect effect;
        private readonly Texture2D texture;

        private ParticleSettings settings;

        /// <summary>
        /// Four vertices per particle, indexed by particle slot times four.
        /// </summary>
        private ParticleVertex[] particles;

        private DynamicVertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;

        /// <summary>
        /// The ring ranges, in particle slots: [firstActive, firstNew) active, [firstNew,
        /// firstFree) new, [firstFree, firstRetired) free, [firstRetired, firstActive) retired.
        /// </summary>
        private int firstActiveParticle;
        private int firstNewParticle;
        private int firstFreeParticle;
        private int firstRetiredParticle;

        /// <summary>
        /// Seconds since the system last had no particles; stored as each new particle's birth time.
        /// </summary>
        private float currentTime;

        /// <summary>
        /// Counts draws; a retired particle stores the count at its retirement in its Time field.
        /// </summary>
        private int drawCounter;

        private Matrix view = Matrix.Identity;
        private Matrix projection = Matrix.Identity;

        #endregion

        #region Initialization

        /// <summary>
        /// Stores the device, the shared particle effect and the particle texture. Settings are not
        /// read here: subclasses set their own fields after this returns.
        /// </summary>
        protected ParticleSystem(GraphicsDevice graphics, Effect effect, Texture2D texture)
        {
            this.graphicsDevice = graphics;
            this.effect = effect;
            this.texture = texture;
        }

        /// <summary>
        /// Lets the subclass fill in the settings; fields it leaves alone keep their defaults.
        /// </summary>
        protected abstract void InitializeSettings(ParticleSettings settings);

        /// <summary>
        /// Reads the settings and allocates the particle vertices, with each slot's four corners set
        /// once.
        /// </summary>
        public void Initialize()
        {
            settings = new ParticleSettings();
            InitializeSettings(settings);

            particles = new ParticleVertex[settings.MaxParticles * 4];

            for (int i = 0; i < settings.MaxParticles; i++)
            {
                particles[i * 4 + 0].Corner = new Short2(-1, -1);
                particles[i * 4 + 1].Corner = new Short2(1, -1);
                particles[i * 4 + 2].Corner = new Short2(1, 1);
                particles[i * 4 + 3].Corner = new Short2(-1, 1);
            }
        }

        /// <summary>
        /// Creates the vertex buffer and takes the shared index buffer for this capacity.
        /// </summary>
        public void LoadContent()
        {
            vertexBuffer = new DynamicVertexBuffer(graphicsDevice, ParticleVertex.VertexDeclaration,
                                                   settings.MaxParticles * 4, BufferUsage.WriteOnly);

            indexBuffer = GetIndexBuffer(graphicsDevice, settings.MaxParticles);
        }

        /// <summary>
        /// Returns the index buffer of two triangles per particle for this device and capacity,
        /// creating it the first time.
        /// </summary>
        private static IndexBuffer GetIndexBuffer(GraphicsDevice device, int maxParticles)
        {
            Tuple<GraphicsDevice, int> key = Tuple.Create(device, maxParticles);
            IndexBuffer buffer;

            if (sharedIndexBuffers.TryGetValue(key, out buffer) && !buffer.IsDisposed)
            {
                return buffer;
            }

            ushort[] indices = new ushort[maxParticles * 6];

            for (int i = 0; i < maxParticles; i++)
            {
                indices[i * 6 + 0] = (ushort)(i * 4 + 0);
                indices[i * 6 + 1] = (ushort)(i * 4 + 1);
                indices[i * 6 + 2] = (ushort)(i * 4 + 2);

                indices[i * 6 + 3] = (ushort)(i * 4 + 0);
                indices[i * 6 + 4] = (ushort)(i * 4 + 2);
                indices[i * 6 + 5] = (ushort)(i * 4 + 3);
            }

            buffer = new IndexBuffer(device, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
            buffer.SetData(indices);

            sharedIndexBuffers[key] = buffer;
            return buffer;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The longest a particle lives; DurationRandomness only shortens lives.
        /// </summary>
        public TimeSpan ParticleDuration
        {
            get { return settings.Duration; }
        }

        #endregion

        #region Update

        /// <summary>
        /// Advances the clock, retires particles past their duration and frees those retired long
        /// enough ago.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            RetireActiveParticles();
            FreeRetiredParticles();

            // With nothing alive the clock can start again, which keeps the times small.
            if (firstActiveParticle == firstFreeParticle)
            {
                currentTime = 0;
            }

            if (firstRetiredParticle == firstActiveParticle)
            {
                drawCounter = 0;
            }
        }

        /// <summary>
        /// Moves uploaded particles that have reached their duration to the retired range.
        /// </summary>
        private void RetireActiveParticles()
        {
            float particleDuration = (float)settings.Duration.TotalSeconds;

            while (firstActiveParticle != firstNewParticle)
            {
                float particleAge = currentTime - particles[firstActiveParticle * 4].Time;

                if (particleAge < particleDuration)
                {
                    break;
                }

                // Nothing draws a retired particle again, so its Time can hold the draw count.
                particles[firstActiveParticle * 4].Time = drawCounter;

                firstActiveParticle = (firstActiveParticle + 1) % settings.MaxParticles;
            }
        }

        /// <summary>
        /// Frees retired particles once enough draws have passed since they were retired.
        /// </summary>
        private void FreeRetiredParticles()
        {
            while (firstRetiredParticle != firstActiveParticle)
            {
                int drawsSinceRetired = drawCounter - (int)particles[firstRetiredParticle * 4].Time;

                if (drawsSinceRetired < RETIRED_DRAWS_BEFORE_FREE)
                {
                    break;
                }

                firstRetiredParticle = (firstRetiredParticle + 1) % settings.MaxParticles;
            }
        }

        /// <summary>
        /// Adds one particle at the given position. The emitter's velocity counts as much as
        /// EmitterVelocitySensitivity says, plus a random horizontal speed in a random direction
        /// and a random vertical speed. Dropped when the ring is full.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            int nextFreeParticle = (firstFreeParticle + 1) % settings.MaxParticles;

            if (nextFreeParticle == firstRetiredParticle)
            {
                return;
            }

            velocity *= settings.EmitterVelocitySensitivity;

            float horizontalVelocity = MathHelper.Lerp(settings.MinHorizontalVelocity,
                                                       settings.MaxHorizontalVelocity,
                                                       (float)random.NextDouble());
            double horizontalAngle = random.NextDouble() * MathHelper.TwoPi;

            velocity.X += horizontalVelocity * (float)Math.Cos(horizontalAngle);
            velocity.Z += horizontalVelocity * (float)Math.Sin(horizontalAngle);

            velocity.Y += MathHelper.Lerp(settings.MinVerticalVelocity,
                                          settings.MaxVerticalVelocity,
                                          (float)random.NextDouble());

            Color randomValues = new Color((byte)random.Next(256), (byte)random.Next(256),
                                           (byte)random.Next(256), (byte)random.Next(256));

            for (int i = 0; i < 4; i++)
            {
                particles[firstFreeParticle * 4 + i].Position = position;
                particles[firstFreeParticle * 4 + i].Velocity = velocity;
                particles[firstFreeParticle * 4 + i].Random = randomValues;
                particles[firstFreeParticle * 4 + i].Time = currentTime;
            }

            firstFreeParticle = nextFreeParticle;
        }

        #endregion

        #region Draw

        /// <summary>
        /// Stores the camera matrices applied at the next Draw.
        /// </summary>
        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        /// <summary>
        /// Uploads the new particles and draws the active ones with this system's parameters and
        /// blend state, reading the depth buffer without writing it.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            if (firstNewParticle != firstFreeParticle)
            {
                AddNewParticlesToVertexBuffer();
            }

            if (firstActiveParticle != firstFreeParticle)
            {
                ApplyParameters();

                graphicsDevice.BlendState = settings.BlendState;
                graphicsDevice.DepthStencilState = DepthStencilState.DepthRead;

                graphicsDevice.SetVertexBuffer(vertexBuffer);
                graphicsDevice.Indices = indexBuffer;

                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    pass.Apply();

                    if (firstActiveParticle < firstFreeParticle)
                    {
                        graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0,
                                                             firstActiveParticle * 6,
                                                             (firstFreeParticle - firstActiveParticle) * 2);
                    }
                    else
                    {
                        // The active range wraps: draw to the end of the ring, then from its start.
                        graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0,
                                                             firstActiveParticle * 6,
                                                             (settings.MaxParticles - firstActiveParticle) * 2);

                        if (firstFreeParticle > 0)
                        {
                            graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0,
                                                                 firstFreeParticle * 2);
                        }
                    }
                }

                graphicsDevice.DepthStencilState = DepthStencilState.Default;
            }

            drawCounter++;
        }

        /// <summary>
        /// Sets every effect parameter from this system, since the effect is shared.
        /// </summary>
        private void ApplyParameters()
        {
            EffectParameterCollection parameters = effect.Parameters;

            parameters["View"].SetValue(view);
            parameters["Projection"].SetValue(projection);
            parameters["ViewportScale"].SetValue(new Vector2(0.5f / graphicsDevice.Viewport.AspectRatio, -0.5f));
            parameters["CurrentTime"].SetValue(currentTime);

            parameters["Duration"].SetValue((float)settings.Duration.TotalSeconds);
            parameters["DurationRandomness"].SetValue(settings.DurationRandomness);
            parameters["Gravity"].SetValue(settings.Gravity);
            parameters["EndVelocity"].SetValue(settings.EndVelocity);
            parameters["MinColor"].SetValue(settings.MinColor.ToVector4());
            parameters["MaxColor"].SetValue(settings.MaxColor.ToVector4());
            parameters["RotateSpeed"].SetValue(new Vector2(settings.MinRotateSpeed, settings.MaxRotateSpeed));
            parameters["StartSize"].SetValue(new Vector2(settings.MinStartSize, settings.MaxStartSize));
            parameters["EndSize"].SetValue(new Vector2(settings.MinEndSize, settings.MaxEndSize));
            parameters["Texture"].SetValue(texture);
        }

        /// <summary>
        /// Copies the new range to the vertex buffer, in two parts when it wraps, without
        /// disturbing the vertices the GPU may still be drawing.
        /// </summary>
        private void AddNewParticlesToVertexBuffer()
        {
            int stride = ParticleVertex.SizeInBytes;

            if (firstNewParticle < firstFreeParticle)
            {
                vertexBuffer.SetData(firstNewParticle * stride * 4, particles,
                                     firstNewParticle * 4,
                                     (firstFreeParticle - firstNewParticle) * 4,
                                     stride, SetDataOptions.NoOverwrite);
            }
            else
            {
                vertexBuffer.SetData(firstNewParticle * stride * 4, particles,
                                     firstNewParticle * 4,
                                     (settings.MaxParticles - firstNewParticle) * 4,
                                     stride, SetDataOptions.NoOverwrite);

                if (firstFreeParticle > 0)
                {
                    vertexBuffer.SetData(0, particles, 0, firstFreeParticle * 4,
                                         stride, SetDataOptions.NoOverwrite);
                }
            }

            firstNewParticle = firstFreeParticle;
        }

        #endregion
    }
}
