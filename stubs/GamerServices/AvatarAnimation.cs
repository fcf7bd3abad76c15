// Stand-in for the Xbox 360 GamerServices AvatarAnimation and AvatarAnimationPreset: the
// console's built-in avatar animations. Only the timing is kept; the pose is the rest pose
// (identity for every bone), since there is no avatar model to move.

#region Using Statements
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
#endregion

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The built-in animations. The four stands come first so that a value 0-3 picks an idle.
    /// </summary>
    public enum AvatarAnimationPreset
    {
        Stand0,
        Stand1,
        Stand2,
        Stand3,
        Celebrate
    }

    /// <summary>
    /// Plays one built-in animation of fixed length.
    /// </summary>
    public class AvatarAnimation
    {
        readonly TimeSpan length;
        readonly ReadOnlyCollection<Matrix> boneTransforms;
        TimeSpan currentPosition;

        /// <summary>
        /// Starts the given preset at its beginning.
        /// </summary>
        public AvatarAnimation(AvatarAnimationPreset preset)
        {
            this.length = LengthOf(preset);

            Matrix[] bones = new Matrix[AvatarRenderer.BoneCount];
            for (int i = 0; i < bones.Length; i++)
            {
                bones[i] = Matrix.Identity;
            }
            boneTransforms = new ReadOnlyCollection<Matrix>(bones);
        }

        /// <summary>
        /// How long one play of the animation lasts.
        /// </summary>
        public TimeSpan Length
        {
            get { return length; }
        }

        /// <summary>
        /// How far into the animation it is, from zero to Length. Set values are clamped to that
        /// range.
        /// </summary>
        public TimeSpan CurrentPosition
        {
            get { return currentPosition; }
            set { currentPosition = Clamp(value); }
        }

        /// <summary>
        /// One transform per avatar bone for the current position.
        /// </summary>
        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get { return boneTransforms; }
        }

        /// <summary>
        /// Moves the animation on by the elapsed time; it stops at Length. The caller never loops,
        /// so loop is accepted for its sake.
        /// </summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            currentPosition = Clamp(currentPosition + elapsedAnimationTime);
        }

        TimeSpan Clamp(TimeSpan position)
        {
            if (position < TimeSpan.Zero)
                return TimeSpan.Zero;
            if (position > length)
                return length;
            return position;
        }

        /// <summary>
        /// Fixed lengths for the presets, a few seconds each.
        /// </summary>
        static TimeSpan LengthOf(AvatarAnimationPreset preset)
        {
            switch (preset)
            {
                case AvatarAnimationPreset.Stand0: return TimeSpan.FromSeconds(3.0);
                case AvatarAnimationPreset.Stand1: return TimeSpan.FromSeconds(3.5);
                case AvatarAnimationPreset.Stand2: return TimeSpan.FromSeconds(4.0);
                case AvatarAnimationPreset.Stand3: return TimeSpan.FromSeconds(4.5);
                default: return TimeSpan.FromSeconds(2.0); // Celebrate
            }
        }
    }
}
