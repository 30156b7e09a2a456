/*
 * Serves as the base for drawable entities. It holds a model, position, scale and two facings, and
 * derives the world matrix and world-space bounding sphere from them. Each Update turns
 * actualFacing toward desiredFacing by at most the configured rotation step. For skinned models it
 * then switches between the "idle" and "run" clips, depending on whether the position changed
 * since the previous Update, and advances the animation. It also moves attached particle emitters
 * to follow the model. Die flags those emitters to start expiring, and a later Update drops them
 * once they report Expired. The Position setter clamps to the map bounds unless isProjectile is
 * set.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PoniesVsDragons.ParticleEngine;

namespace PoniesVsDragons
{
    class BasicModel : IEntity
    {
        /// <summary>
        /// Ties an emitter to an offset added to Position on every Update; the offset is not
        /// rotated by the facing.
        /// </summary>
        class ParticlePositionPair
        {
            public ParticleEmitterEntity emitter;
            public Vector3 offset;
        }

        private Model model;
        private Vector3 position;
        private float scale;
        /// <summary>
        /// actualFacing is what is drawn; desiredFacing is the target that Update turns toward step
        /// by step.
        /// </summary>
        protected float actualFacing;
        protected float desiredFacing;
        protected ModelManager modelManager;
        /// <summary>
        /// Kept in model space and transformed on demand by BoundingVolume.
        /// </summary>
        private BoundingSphere boundingVolume;
        /// <summary>
        /// When true, the Position setter stores values as given, with no map-bounds clamping.
        /// </summary>
        protected bool isProjectile = false; // float control
        protected float maxSpeed;
        protected SkinnedModel.AnimationPlayer animationPlayer;
        protected SkinnedModel.SkinningData skinningData;
        /// <summary>
        /// Compared with position in Update to choose between the idle and run clips.
        /// </summary>
        private Vector3 lastPosition;

        private List<ParticlePositionPair> attachedParticles;

        public float MaxSpeed
        {
            get { return maxSpeed; }
            set { maxSpeed = value; }
        }

        public float DesiredFacing
        {
            get { return desiredFacing; }
            set { desiredFacing = value; }
        }

        /// <summary>
        /// Constructs a new BasicModel
        /// </summary>
        /// <param name="model">Model to use</param>
        /// <param name="position">Initial position</param>
        public BasicModel(Model model, ModelManager modelManager, Vector3 position, float maxSpeed = 0f)
        {
            this.model = model;
            this.modelManager = modelManager;
            this.position = position;
            this.maxSpeed = maxSpeed;
            // Default scale of 50; subclasses such as Projectile overwrite it.
            scale = 50;
            foreach (ModelMesh mesh in model.Meshes)
            {
                // Starts from the default sphere at the origin, so the merged result also encloses
                // the model origin.
                boundingVolume = BoundingSphere.CreateMerged(boundingVolume, mesh.BoundingSphere);
            }

            // Only models whose Tag holds SkinningData get an animation player, and such models
            // must provide an "idle" clip.
            skinningData = model.Tag as SkinnedModel.SkinningData;
            if (skinningData != null)
            {
                animationPlayer = new SkinnedModel.AnimationPlayer(skinningData);
                SkinnedModel.AnimationClip clip = skinningData.AnimationClips["idle"];
                animationPlayer.StartClip(clip);
            }

            attachedParticles = new List<ParticlePositionPair>();
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public virtual void Update(GameTime gameTime)
        {
            // Applied once per Update and not scaled by elapsed time, so the turn rate depends on
            // the frame rate.
            float maxRotationSpeed = OptionManager.GetInstance().Units.MaxRotationSpeed;

            //Mod the actual facing by 2 Pi to prevent it from constantly increasing.
            if (actualFacing > MathHelper.TwoPi)
            {
                actualFacing -= MathHelper.TwoPi;
            }

            // These two checks bring actualFacing within π of desiredFacing, so the turn takes the
            // short way. For example, actual 6.0 and desired 0.2 differ by 5.8, so actual becomes
            // about -0.28 and then rotates up toward 0.2.
            if (actualFacing - desiredFacing > MathHelper.Pi)
            {
                actualFacing -= MathHelper.TwoPi;
            }

            if (actualFacing - desiredFacing < -MathHelper.Pi)
            {
                actualFacing += MathHelper.TwoPi;
            }

            // If desiredFacing and actualFacing are approximately equal
            if (desiredFacing - maxRotationSpeed < actualFacing &&
                desiredFacing + maxRotationSpeed > actualFacing)
            {
                actualFacing = desiredFacing;
            } // Rotate actualFacing to desiredFacing
            else if
                (desiredFacing < actualFacing)
                {
                    actualFacing -= maxRotationSpeed;
                }
                else
                {
                    actualFacing += maxRotationSpeed;
                }

            // If they've stopped moving
            if (lastPosition == position && skinningData != null)
            {
                // Reset to idle, unless it is already playing
                if (animationPlayer.CurrentClip != skinningData.AnimationClips["idle"])
                    animationPlayer.StartClip(skinningData.AnimationClips["idle"]);
            }
            else if (skinningData != null)
            {
                // Turn them to run, unless they already run
                if (animationPlayer.CurrentClip != skinningData.AnimationClips["run"])
                    animationPlayer.StartClip(skinningData.AnimationClips["run"]);
            }

            // Recorded after the clip choice, so the next Update compares against this frame's
            // position.
            lastPosition = position;

            if (animationPlayer != null)
            {
                animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
            }

            // Update any particles we might have
            foreach (ParticlePositionPair p in attachedParticles)
            {
                // Emitters are moved before expired ones are filtered out, so one last position
                // update still reaches an emitter that expired this frame.
                p.emitter.UpdatePosition(Position + p.offset);
            }

            // Rebuilds the list rather than removing items inside the foreach above, which cannot
            // modify the list it iterates.
            attachedParticles = attachedParticles.Where(p => !p.emitter.Expired).ToList();
        }

        /// <summary>
        /// Draws this instance.
        /// </summary>
        public virtual void Draw(Camera camera)
        {
            // Draw using a custom effect if necessary
            if (model.Tag is SkinnedModel.SkinningData)
            {
                // The skinned branch relies on animationPlayer existing, which the constructor
                // guarantees whenever Tag is SkinningData. The typed foreach casts every effect,
                // so each mesh effect must be a SkinnedEffect.
                Matrix[] bones = animationPlayer.GetSkinTransforms();
                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (SkinnedEffect effect in mesh.Effects)
                    {
                        effect.SetBoneTransforms(bones);
                        effect.EnableDefaultLighting();
                        effect.Projection = camera.Projection;
                        effect.View = camera.View;
                        effect.World = World;
                        // The light points straight down; both branches set the same lighting.
                        effect.DirectionalLight0.Direction = new Vector3(0, -3, 0);
                        effect.PreferPerPixelLighting = false;
                    }
                    mesh.Draw();
                }
            }
            else
            {
                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.EnableDefaultLighting();
                        effect.Projection = camera.Projection;
                        effect.View = camera.View;
                        effect.World = World;
                        effect.DirectionalLight0.Direction = new Vector3(0, -3, 0);
                        effect.PreferPerPixelLighting = false;
                    }
                    mesh.Draw();
                }
            }
        }

        public Model Model
        {
            get { return model; }
            set { model = value; }
        }

        public Vector3 Position
        {
            get { return position; }
            set
            {
                // Projectiles bypass the map bounds entirely.
                if (isProjectile)
                {
                    position = value;
                    return;
                } //if use this object is a projectile, don't change the float height
                Vector3 oldPosition = position;
                position = value;
                SceneOptions sceneOptions = OptionManager.GetInstance().Scene;

                // Each axis is checked separately and reverts to its old value only when out of
                // range, so a unit pushing into an edge still slides along the other axis. X must
                // stay between TopRightCorner.X and TopLeftCorner.X, and Z between
                // BottomLeftCorner.Z and TopLeftCorner.Z.
                if (value.X > sceneOptions.MapTopLeftCorner.X || value.X < sceneOptions.MapTopRightCorner.X)
                {
                    position.X = oldPosition.X;
                }
                if (value.Z > sceneOptions.MapTopLeftCorner.Z || value.Z < sceneOptions.MapBottomLeftCorner.Z)
                {
                    position.Z = oldPosition.Z;
                }
            }
        }

        public float Facing
        {
            get { return actualFacing; }
            // Setting both facings turns the model instantly instead of rotating it over several
            // Updates.
            set { desiredFacing = actualFacing = value; }
        }

        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public Matrix World
        {
            get
            {
                // Scale, then rotate about Y, then translate; with another order the rotation
                // would swing the model around the world origin.
                return
                    Matrix.CreateScale(scale) 
                    * Matrix.CreateRotationY(actualFacing) 
                    * Matrix.CreateTranslation(position);
            }
        }

        public ModelManager ModelManager
        {
            get { return modelManager; }
            set { modelManager = value; }
        }

        public BoundingSphere BoundingVolume
        {
            get
            {
                // Uses the same scale-rotate-translate as World, so the collision sphere follows
                // what is drawn.
                return boundingVolume.Transform(
                    Matrix.CreateScale(scale) *
                    Matrix.CreateRotationY(actualFacing) *
                    Matrix.CreateTranslation(position));
            }
        }

        /// <summary>
        /// For more complicated meshes, lets subclasses override the
        /// mesh used for collision only.
        /// </summary>
        public virtual ModelMeshCollection CollisionMeshes
        {
            get
            {
                return model.Meshes;
            }
        }

        public virtual void Die(GameTime gameTime)
        {
            // Remove particles
            foreach (ParticlePositionPair p in attachedParticles)
            {
                // Emitters are only flagged here; they leave attachedParticles when a later Update
                // sees them as Expired.
                p.emitter.StartExpiring = true;
            }
        }

        public void AddParticle(ParticleEmitterEntity particleEntity, Vector3 emitterOffset)
        {
            // The offset takes effect from the next Update, when the emitter is first moved to
            // Position plus the offset.
            attachedParticles.Add(new ParticlePositionPair
                {
                    emitter = particleEntity,
                    offset = emitterOffset
                });
        }
    }
}
