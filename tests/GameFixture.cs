using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Run;
using Xunit;

namespace Run.Tests
{
    /// <summary>
    /// The game, started as Program starts it, shared by every test: MonoGame keeps one Game per
    /// process. Tests step it with made-up frame times and hand key presses to the top screen.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public readonly global::Run.Run Game;
        TimeSpan total;

        public GameFixture()
        {
            // The best times are saved under the user's data folder: a fresh one for the run.
            string data = Path.Combine(Path.GetTempPath(), "run-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);

            Game = new global::Run.Run();
            Game.RunOneFrame();
        }

        public ScreenManager Screens { get { return GameManager.screenManager; } }

        public GameScreen Top { get { return Screens.GetScreens().Last(); } }

        /// <summary>
        /// The screen the manager hands input to: the top one that is on or coming on.
        /// </summary>
        GameScreen Focused
        {
            get { return Screens.GetScreens().Last(s => s.ScreenState == ScreenState.TransitionOn || s.ScreenState == ScreenState.Active); }
        }

        /// <summary>
        /// Runs frames of 1/60 s, as the game's fixed step does, drawing the last one.
        /// </summary>
        public void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
                Update();
            Screens.Draw(new GameTime(total, TimeSpan.FromSeconds(1.0 / 60)));
        }

        void Update()
        {
            total += TimeSpan.FromSeconds(1.0 / 60);
            GameTime gameTime = new GameTime(total, TimeSpan.FromSeconds(1.0 / 60));
            global::Run.Audio.Audio.Update();
            foreach (GameComponent component in Game.Components.OfType<GameComponent>())
            {
                if (component.Enabled)
                    component.Update(gameTime);
            }
        }

        /// <summary>
        /// Steps until the top screen is of type T and has finished moving on, then draws.
        /// </summary>
        public T StepUntil<T>(int maxFrames = 600) where T : GameScreen
        {
            for (int i = 0; i < maxFrames && !(Top is T && Top.ScreenState == ScreenState.Active); i++)
                Update();
            Step(0);
            if (Top is T && Top.ScreenState == ScreenState.Active)
                return (T)Top;
            throw new Xunit.Sdk.XunitException("no " + typeof(T).Name + " on top, but " + Top.GetType().Name);
        }

        /// <summary>
        /// Hands one new key press by the keyboard player to the focused screen, then runs a frame.
        /// </summary>
        public void Press(Keys key)
        {
            InputState input = new InputState();
            input.CurrentKeyboardStates[0] = new KeyboardState(key);
            input.CurrentGamePadStates[0] = new GamePadState();
            Focused.HandleInput(input);
            Step(1);
        }

        /// <summary>
        /// Hands one new button press on a pad to the focused screen, then runs a frame.
        /// </summary>
        public void Press(Buttons button, PlayerIndex pad)
        {
            InputState input = new InputState();
            input.CurrentGamePadStates[(int)pad] = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(button), new GamePadDPad());
            Focused.HandleInput(input);
            Step(1);
        }

        /// <summary>
        /// Back to the title with nobody in control, as after a fresh start.
        /// </summary>
        internal TitleScreen BackToTitle()
        {
            LoadingScreen.Load(Screens, false, null, new TitleScreen());
            return StepUntil<TitleScreen>();
        }

        /// <summary>
        /// Whether the game was told to quit; the flag is cleared, so the shared game goes on.
        /// </summary>
        public bool TakeExitRequest()
        {
            FieldInfo shouldExit = typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance);
            bool requested = (bool)shouldExit.GetValue(Game);
            shouldExit.SetValue(Game, false);
            return requested;
        }

        /// <summary>
        /// The title with the keyboard player in control and the menu open.
        /// </summary>
        internal TitleScreen TakeControl()
        {
            TitleScreen title = BackToTitle();
            Step(120);
            Press(Keys.Space);
            return title;
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
