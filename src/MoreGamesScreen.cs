/*
 * Shows one full-screen image as a popup over the screen that opened it, and closes it when the
 * controlling player presses A, B or Back. LoadContent fetches the texture through the game's
 * content manager. Draw paints it in its own sprite batch pass before the base drawing runs.
 * HandleInput starts the exit transition.
 */
namespace Run
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;

    internal class MoreGamesScreen : GameScreen
    {
        Texture2D background;
        
        public MoreGamesScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.1);
            TransitionOffTime = TimeSpan.FromSeconds(0.1);
            IsPopup = true;
        }

        public override void LoadContent()
        {
            background = this.ScreenManager.Game.Content.Load<Texture2D>(@"OtherGamesScreen");
            
            base.LoadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            this.ScreenManager.SpriteBatch.Begin();

            // Drawn untinted at the top-left corner with no scaling or source rectangle.
            this.ScreenManager.SpriteBatch.Draw(background, Vector2.Zero, Color.White);

            this.ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }
        
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            // Any one of the three buttons is enough, and the check goes through
            // ControllingPlayer.
            if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex) || input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out playerIndex))
            {
                ExitScreen();
            }
        }
    }
}
