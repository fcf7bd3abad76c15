/*
 * A popup holding one picture drawn at the top-left corner over the screens beneath, and closed by
 * a new press of A, B or Back. The close starts the 0.1 s fade off, and the screen manager removes
 * the page once that fade ends.
 */
namespace Run
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    /// <summary>
    /// The title menu's How to Play page: one full-screen picture, closed by A, B or Back.
    /// </summary>
    internal class HowToPlayScreen : GameScreen
    {
        Texture2D background;

        public HowToPlayScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.1);
            TransitionOffTime = TimeSpan.FromSeconds(0.1);
            // As a popup it leaves the screens beneath uncovered, so they stay drawn under the
            // picture.
            IsPopup = true;
        }

        public override void LoadContent()
        {
            background = this.ScreenManager.Game.Content.Load<Texture2D>(@"HowToPlayScreen");

            base.LoadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            this.ScreenManager.SpriteBatch.Begin();
            this.ScreenManager.SpriteBatch.Draw(background, Vector2.Zero, Color.White);
            this.ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            // With a null ControllingPlayer any pad counts, and player one's keyboard counts too:
            // Space for A, Escape for B or Back.
            if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex) || input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out playerIndex))
            {
                // The off time is not zero, so this only marks the screen as exiting. Update
                // removes it after the fade.
                ExitScreen();
            }
        }
    }
}
