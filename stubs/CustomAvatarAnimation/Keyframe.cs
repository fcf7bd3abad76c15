// Stand-in for the CustomAvatarAnimation library's Keyframe: one bone's transform at one moment
// of a custom avatar animation. Public fields let MonoGame's reflective content reader fill it
// from an XNB.

#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace CustomAvatarAnimation
{
    /// <summary>
    /// Sets one bone (0-70) to one transform from one time on.
    /// </summary>
    public class Keyframe
    {
        public int Bone;
        public TimeSpan Time;
        public Matrix Transform = Matrix.Identity;
    }
}
