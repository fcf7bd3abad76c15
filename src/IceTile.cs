/*
 * Ice tile that adds no behaviour of its own: Update only forwards to BaseTile, which moves the
 * draw depth with the course position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Run
{
    public class IceTile : BaseTile
    {
        public IceTile(Vector2 pos)
            : base(pos)
        {

        }

        public override void Update(GameTime gameTime, float coursePosition)
        {
            base.Update(gameTime, coursePosition);
        }
    }
}
