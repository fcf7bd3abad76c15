// Stand-in for the CustomAvatarAnimation library's Keyframe: one bone's transform at one moment
// of a custom avatar animation. Public settable members let MonoGame's reflective content reader
// fill it from an XNB.

#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace CustomAvatarAnimation
{
    /// <summary>
    /// Sets one bone to one transform at one time.
    /// </summary>
    public class Keyframe
    {
        int bone;
        TimeSpan time;
        Matrix transform = Matrix.Identity;

        /// <summary>
        /// Creates a keyframe for bone 0 at time zero with the identity transform.
        /// </summary>
        public Keyframe()
        {
        }

        /// <summary>
        /// Which avatar bone this keyframe moves, 0-70.
        /// </summary>
        public int Bone
        {
            get { return bone; }
            set { bone = value; }
        }

        /// <summary>
        /// When, from the start of the animation, the bone takes this transform.
        /// </summary>
        public TimeSpan Time
        {
            get { return time; }
            set { time = value; }
        }

        /// <summary>
        /// The bone's transform from this time on.
        /// </summary>
        public Matrix Transform
        {
            get { return transform; }
            set { transform = value; }
        }
    }
}
