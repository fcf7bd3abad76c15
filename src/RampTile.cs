/*
 * A tile at the given position; its constructor and Update pass straight through to BaseTile
 * without adding anything.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Run
{
    public class RampTile : BaseTile
    {
         

        public RampTile(Vector2 pos)
            : base(pos)
        {

        }

        public override void Update(GameTime gameTime, float coursePosition)
        {
            base.Update(gameTime, coursePosition);
        }
    }
}
