/*
 * Stand-in for the outside skinned-animation runtime library (SkinnedModel), which no package registry
 * serves. One keyframe: the local transform one bone takes from a given time of its clip onwards.
 */
using System;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    class Keyframe
    {
        #region Public Properties
        /// <summary>
        /// Index of the bone, into the skeleton lists of SkinningData.
        /// </summary>
        public int Bone { get; private set; }

        /// <summary>
        /// Time from the start of the clip.
        /// </summary>
        public TimeSpan Time { get; private set; }

        /// <summary>
        /// The bone's transform relative to its parent bone.
        /// </summary>
        public Matrix Transform { get; private set; }
        #endregion

        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }
    }
}
