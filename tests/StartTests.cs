/*
 * Steps two frames after start-up and checks what the game has set up. It expects a 1280×720 back
 * buffer, a TitleScreen as the first screen with no controlling player, five themes, the title
 * contents, the effects sound bank, every player slot filled, and the highscore component
 * registered as the global one.
 */
using System.Linq;
using Run;
using Xunit;

namespace Run.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture game;

        public StartTests(GameFixture game) { this.game = game; }

        [Fact]
        public void StartingShowsTheTitleWithEverythingLoaded()
        {
            game.Step(2);

            Assert.Equal(1280, game.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
            Assert.Equal(720, game.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);
            Assert.IsType<TitleScreen>(game.Screens.GetScreens().First());
            Assert.Null(game.Screens.GetScreens().First().ControllingPlayer);
            Assert.Equal(5, GameContent.gameThemes.Count);
            Assert.NotNull(GameContent.titleContents);
            Assert.NotNull(global::Run.Audio.Audio.EffectsSoundBank);
            Assert.All(GameManager.gamePlayers, Assert.NotNull);
            // Single throws when no HighscoreComponent, or more than one, is registered, so this
            // also checks that there is exactly one.
            Assert.Same(HighscoreComponent.Global, game.Game.Components.OfType<HighscoreComponent>().Single());
        }
    }
}
