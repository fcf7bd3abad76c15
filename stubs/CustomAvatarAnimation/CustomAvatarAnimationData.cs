// Stand-in for the CustomAvatarAnimation library's CustomAvatarAnimationData: the content type
// for a custom avatar animation. Built from XML by XmlImporter and PassThroughProcessor, and read
// back by MonoGame's reflective content reader, which needs the public parameterless constructor
// and the public settable members.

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
        string name;
        TimeSpan length;
        List<Keyframe> keyframes = new List<Keyframe>();

        /// <summary>
        /// Creates an empty animation, for the content reader.
        /// </summary>
        public CustomAvatarAnimationData()
        {
        }

        /// <summary>
        /// The animation's name.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// How long one play of the animation lasts.
        /// </summary>
        public TimeSpan Length
        {
            get { return length; }
            set { length = value; }
        }

        /// <summary>
        /// The keyframes, sorted by time.
        /// </summary>
        public List<Keyframe> Keyframes
        {
            get { return keyframes; }
            set { keyframes = value; }
        }
    }
}
