/*
 * Tile type that adds nothing to BaseTile: construction and Update are forwarded unchanged, so all
 * behaviour lives in the base.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Run
{
    public class ReverseTile : BaseTile
    {
        public ReverseTile(Vector2 pos)
            : base(pos)
        {

        }

        public override void Update(GameTime gameTime, float coursePosition)
        {
            base.Update(gameTime, coursePosition);
        }
    }
}
