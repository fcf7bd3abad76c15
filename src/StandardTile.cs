/*
 * Tile built from a position whose Update simply calls the BaseTile update with the same time and
 * course position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Run
{
    public class StandardTile : BaseTile
    {

        public StandardTile(Vector2 pos)
            : base(pos)
        {

        }

        public override void Update(GameTime gameTime, float coursePosition)
        {
            base.Update(gameTime, coursePosition);
        }
    }
}
