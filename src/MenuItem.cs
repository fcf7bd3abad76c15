/*
 * Holds a menu texture and its draw scale, starting at 1, that the title menu animates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Run
{
    class MenuItem
    {
        public Texture2D tex;
        public float scale;
         



        public MenuItem(Texture2D texture)
        {
            tex = texture;
            scale = 1;
        }
    }
}
