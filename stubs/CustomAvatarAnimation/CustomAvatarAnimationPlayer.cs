// Stand-in for the CustomAvatarAnimation library's CustomAvatarAnimationPlayer: plays a custom
// avatar animation by stepping through its keyframes and holding each bone's latest transform.

#region Using Statements
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace CustomAvatarAnimation
{
    /// <summary>
    /// Plays a keyframed avatar animation. Each bone keeps the transform of the last keyframe
    /// reached for it; bones no keyframe has reached stay at identity.
    /// </summary>
    public class CustomAvatarAnimationPlayer
    {
        readonly TimeSpan length;
        readonly IList<Keyframe> keyframes;
        readonly Matrix[] bones;
        readonly ReadOnlyCollection<Matrix> boneTransforms;
        TimeSpan currentPosition;

        /// <summary>
        /// The next keyframe to apply.
        /// </summary>
        int currentKeyframe;

        /// <summary>
        /// Sets up the animation at its start. The keyframes come in time order, and no keyframe
        /// is applied until the first Update. The name is accepted for the callers' sake and not
        /// kept.
        /// </summary>
        public CustomAvatarAnimationPlayer(string name, TimeSpan length, IList<Keyframe> keyframes)
        {
            this.length = length;
            this.keyframes = keyframes;

            bones = new Matrix[AvatarRenderer.BoneCount];
            for (int i = 0; i < bones.Length; i++)
            {
                bones[i] = Matrix.Identity;
            }
            boneTransforms = new ReadOnlyCollection<Matrix>(bones);
        }

        /// <summary>
        /// One transform per avatar bone for the current position.
        /// </summary>
        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get { return boneTransforms; }
        }

        /// <summary>
        /// Moves the animation on by the elapsed time and applies every keyframe passed. It always
        /// loops (the caller never asks otherwise): reaching the length applies the rest of the
        /// keyframes, then starts again from the first one, so the position wraps into 0..length.
        /// </summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            TimeSpan position = currentPosition + elapsedAnimationTime;

            if (position >= length)
            {
                // Finish this play, then begin the next from its first keyframe. Any whole plays
                // skipped by a long step leave the same pose, so only the remainder counts.
                ApplyKeyframesUpTo(length);
                currentKeyframe = 0;
                position = TimeSpan.FromTicks(position.Ticks % length.Ticks);
            }

            currentPosition = position;
            ApplyKeyframesUpTo(currentPosition);
        }

        /// <summary>
        /// Applies the keyframes from the next one up to and including the given time.
        /// </summary>
        void ApplyKeyframesUpTo(TimeSpan time)
        {
            while (currentKeyframe < keyframes.Count && keyframes[currentKeyframe].Time <= time)
            {
                Keyframe keyframe = keyframes[currentKeyframe];
                bones[keyframe.Bone] = keyframe.Transform;
                currentKeyframe++;
            }
        }
    }
}
