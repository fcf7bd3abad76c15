// Stand-in for the CustomAvatarAnimation library's CustomAvatarAnimationData: the content type
// for a custom avatar animation. Built from XML by XmlImporter and PassThroughProcessor, and read
// back by MonoGame's reflective content reader, which fills the public fields.

#region Using Statements
using System;
using System.Collections.Generic;
#endregion

namespace CustomAvatarAnimation
{
    /// <summary>
    /// A named animation: its length and its keyframes, in time order.
    /// </summary>
    public class CustomAvatarAnimationData
    {
        public string Name;
        public TimeSpan Length;
        public List<Keyframe> Keyframes = new List<Keyframe>();
    }
}
