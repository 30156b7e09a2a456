/*
 * Stand-in for the outside skinned-animation runtime library (SkinnedModel), which no package registry
 * serves; BasicModel is its only caller. Plays one clip at a time, looping: Update moves the
 * clip time on, applies every keyframe passed since the last Update to the bones' local transforms,
 * then rebuilds each bone's world transform (local times parent's world, the root under the given root
 * transform) and skin transform (inverse bind pose times world) for SkinnedEffect.SetBoneTransforms.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    class AnimationPlayer
    {
        private SkinningData skinningData;
        private AnimationClip currentClip;

        /// <summary>
        /// Time within the current clip, always below its Duration once the clip has a length.
        /// </summary>
        private TimeSpan currentTime;

        /// <summary>
        /// Index of the first keyframe of the current clip not yet applied.
        /// </summary>
        private int nextKeyframe;

        private Matrix[] boneTransforms;
        private Matrix[] worldTransforms;
        private Matrix[] skinTransforms;

        public AnimationPlayer(SkinningData skinningData)
        {
            this.skinningData = skinningData;
            int boneCount = skinningData.BindPose.Count;
            boneTransforms = new Matrix[boneCount];
            worldTransforms = new Matrix[boneCount];
            skinTransforms = new Matrix[boneCount];
        }

        /// <summary>
        /// The clip StartClip last started.
        /// </summary>
        public AnimationClip CurrentClip
        {
            get { return currentClip; }
        }

        /// <summary>
        /// Plays clip from its start.
        /// </summary>
        public void StartClip(AnimationClip clip)
        {
            currentClip = clip;
            Rewind();
        }

        /// <summary>
        /// Moves the clip to time (added to the current clip time when relativeToCurrentTime is true),
        /// wrapping past the clip's end back to its start, and rebuilds all bone matrices.
        /// </summary>
        public void Update(TimeSpan time, bool relativeToCurrentTime, Matrix rootTransform)
        {
            if (relativeToCurrentTime)
            {
                time += currentTime;
            }

            long durationTicks = currentClip.Duration.Ticks;
            if (durationTicks > 0)
            {
                time = TimeSpan.FromTicks(time.Ticks % durationTicks);
            }

            // Going back in time (a loop) replays the keyframes from the bind pose.
            if (time < currentTime)
            {
                Rewind();
            }
            currentTime = time;

            IList<Keyframe> keyframes = currentClip.Keyframes;
            while (nextKeyframe < keyframes.Count && keyframes[nextKeyframe].Time <= currentTime)
            {
                Keyframe keyframe = keyframes[nextKeyframe];
                boneTransforms[keyframe.Bone] = keyframe.Transform;
                nextKeyframe++;
            }

            IList<int> parents = skinningData.SkeletonHierarchy;
            IList<Matrix> inverseBindPose = skinningData.InverseBindPose;
            for (int bone = 0; bone < boneTransforms.Length; bone++)
            {
                int parent = parents[bone];
                Matrix parentWorld = parent < 0 ? rootTransform : worldTransforms[parent];
                worldTransforms[bone] = boneTransforms[bone] * parentWorld;
                skinTransforms[bone] = inverseBindPose[bone] * worldTransforms[bone];
            }
        }

        /// <summary>
        /// The skin transforms built by the last Update, one per bone.
        /// </summary>
        public Matrix[] GetSkinTransforms()
        {
            return skinTransforms;
        }

        /// <summary>
        /// Back to the clip's start, with every bone in its bind pose.
        /// </summary>
        private void Rewind()
        {
            currentTime = TimeSpan.Zero;
            nextKeyframe = 0;
            skinningData.BindPose.CopyTo(boneTransforms, 0);
        }
    }
}
