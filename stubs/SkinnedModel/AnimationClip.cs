/*
 * Stand-in for the outside skinned-animation runtime library (SkinnedModel), which no package registry
 * serves. One named animation of a skinned model (BasicModel plays "idle" and "run"): its length and
 * its keyframes, sorted by time.
 */
using System;
using System.Collections.Generic;

namespace SkinnedModel
{
    class AnimationClip
    {
        #region Public Properties
        /// <summary>
        /// The clip's length; AnimationPlayer loops back to the start after it.
        /// </summary>
        public TimeSpan Duration { get; private set; }

        /// <summary>
        /// Keyframes of every bone, sorted by Time.
        /// </summary>
        public IList<Keyframe> Keyframes { get; private set; }
        #endregion

        public AnimationClip(TimeSpan duration, IList<Keyframe> keyframes)
        {
            Duration = duration;
            Keyframes = keyframes;
        }
    }
}
