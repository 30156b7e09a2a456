/*
 * Stand-in for the outside skinned-animation runtime library (SkinnedModel), which no package registry
 * serves. The data a skinned model carries in Model.Tag: its animation clips by name and its skeleton.
 * BasicModel takes its plain (BasicEffect) path for every model whose Tag is not one of these, which
 * includes all the placeholder models.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    class SkinningData
    {
        #region Public Properties
        /// <summary>
        /// Clips by name, e.g. "idle" and "run".
        /// </summary>
        public IDictionary<string, AnimationClip> AnimationClips { get; private set; }

        /// <summary>
        /// Each bone's rest transform relative to its parent.
        /// </summary>
        public IList<Matrix> BindPose { get; private set; }

        /// <summary>
        /// Each bone's inverse rest transform in model space, which takes a vertex from model space
        /// into that bone's space.
        /// </summary>
        public IList<Matrix> InverseBindPose { get; private set; }

        /// <summary>
        /// Each bone's parent index, -1 for the root. Parents come before their children.
        /// </summary>
        public IList<int> SkeletonHierarchy { get; private set; }
        #endregion

        public SkinningData(IDictionary<string, AnimationClip> animationClips, IList<Matrix> bindPose,
            IList<Matrix> inverseBindPose, IList<int> skeletonHierarchy)
        {
            AnimationClips = animationClips;
            BindPose = bindPose;
            InverseBindPose = inverseBindPose;
            SkeletonHierarchy = skeletonHierarchy;
        }
    }
}
