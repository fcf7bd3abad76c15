// Stand-in for the Xbox 360 GamerServices AvatarRenderer and AvatarExpression: the console's
// avatar drawing. There is no avatar model on the PC, so the renderer keeps its matrices and
// draws nothing.

#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
#endregion

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The face an avatar pulls while drawn. The stand-in has no faces, so it carries nothing.
    /// </summary>
    public struct AvatarExpression
    {
    }

    /// <summary>
    /// Draws one avatar. Drawing is a no-op here.
    /// </summary>
    public class AvatarRenderer : IDisposable
    {
        /// <summary>
        /// Bones in an avatar skeleton; every bone list holds this many matrices.
        /// </summary>
        internal const int BoneCount = 71;

        /// <summary>
        /// Makes a renderer for the given avatar.
        /// </summary>
        public AvatarRenderer(AvatarDescription avatarDescription)
            : this(avatarDescription, true)
        {
        }

        /// <summary>
        /// Makes a renderer for the given avatar. The loading-effect flag is accepted for the
        /// callers' sake; nothing loads here.
        /// </summary>
        public AvatarRenderer(AvatarDescription avatarDescription, bool useLoadingEffect)
        {
        }

        /// <summary>
        /// Where the avatar stands, and the camera it is seen by.
        /// </summary>
        public Matrix World, View, Projection;

        /// <summary>
        /// Would draw the avatar posed by the bone transforms; draws nothing here.
        /// </summary>
        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }

        /// <summary>
        /// Releases the renderer; it holds nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
