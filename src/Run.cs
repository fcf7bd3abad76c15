using Microsoft.Xna.Framework;

namespace Run
{
    /// <summary>
    /// The game: a 1280x720 window running the screen manager, starting at the title screen.
    /// </summary>
    public class Run : Game
    {
        GraphicsDeviceManager graphics;

        public Run()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            Content.RootDirectory = "Content";

            GameManager.screenManager = new ScreenManager(this);
            Components.Add(GameManager.screenManager);
            Components.Add(new HighscoreComponent(this));
        }

        protected override void LoadContent()
        {
            // The sound bank comes first: each Player made by GameContent takes its cues.
            Audio.Audio.LoadContent(Content);
            GameContent.LoadContent(Content, GraphicsDevice);

            GameManager.screenManager.AddScreen(new TitleScreen(), null);
        }

        protected override void Update(GameTime gameTime)
        {
            Audio.Audio.Update();

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }
    }
}
