/*
 * Two pieces of drawing support: BackgroundScreen stretches the sky texture over the whole
 * viewport and darkens it with the screen transition, and FrameRateCounter is a game component
 * that counts Draw calls over each second of game time and prints the last count near the top-left
 * corner.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Run
{
    /// <summary>
    /// The background screen sits behind all the other menu screens.
    /// </summary>
    internal class BackgroundScreen : GameScreen
    {
        /// <summary>
        /// Owned by this screen alone and created lazily, so UnloadContent releases only the assets
        /// this screen loaded.
        /// </summary>
        ContentManager content;
        Texture2D backgroundTexture;

        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            backgroundTexture = content.Load<Texture2D>("sky");
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Passes false instead of the real covered flag, so the base update never treats this
            // screen as covered.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            // Draw the background rectangle.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            // Equal red, green and blue taken from TransitionAlpha darken the sky toward black
            // while the screen transitions.
            spriteBatch.Draw(backgroundTexture, new Rectangle(0, 0, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height), 
                new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));

            spriteBatch.End();
        }
    }

    public class FrameRateCounter : DrawableGameComponent
    {
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;

        int frameRate = 0;
        int frameCounter = 0;
        TimeSpan elapsedTime = TimeSpan.Zero;

        public FrameRateCounter(Game game)
            : base(game)
        {
            // Draws after components with a lower DrawOrder, keeping the text above them.
            DrawOrder = 10;
        }

        protected override void LoadContent()
        {
            ContentManager content = Game.Content;

            spriteBatch = new SpriteBatch(GraphicsDevice);
            spriteFont = content.Load<SpriteFont>("menufont");
        }

        protected override void UnloadContent()
        {
        }

        public override void Update(GameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;

            // Subtracting one second instead of zeroing keeps the leftover time, e.g. 1.016 s
            // becomes 0.016 s, so the one-second windows do not drift.
            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }
        }


        public override void Draw(GameTime gameTime)
        {
            // Counted here rather than in Update, so the figure is drawn frames per second; the
            // first second shows 0.
            frameCounter++;

            string fps = string.Format("fps: {0}", frameRate);

            spriteBatch.Begin();
            // A black copy one pixel lower-right, then the white text on top, gives a drop shadow.
            spriteBatch.DrawString(spriteFont, fps, new Vector2(33, 33), Color.Black);
            spriteBatch.DrawString(spriteFont, fps, new Vector2(32, 32), Color.White);
            spriteBatch.End();
        }
    }
}
