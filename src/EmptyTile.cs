/*
 * Defines a course tile with no behavior of its own: the constructor passes the position to
 * BaseTile, and Update only forwards to the base tile's Update.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Run
{
    public class EmptyTile : BaseTile
    {
        public EmptyTile(Vector2 pos)
            : base(pos)
        {
        }

        public override void Update(GameTime gameTime, float coursePosition)
        {
            base.Update(gameTime, coursePosition);
        }
    }
}
