/*
 * Drives the title screen through the shared GameFixture. It checks who takes control, when a Back
 * press or the Exit entry asks the game to quit, the sign-in prompt for a pad with nobody signed
 * in, the menu's sub-pages and the unlock entry in trial mode. TakeExitRequest reports whether an
 * exit was requested and is checked after each path that could quit.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Run;
using Xunit;

namespace Run.Tests
{
    [Collection("Game")]
    public class TitleTests
    {
        readonly GameFixture game;

        public TitleTests(GameFixture game) { this.game = game; }

        [Fact]
        public void SpaceTakesControlAndBackBeforeThatQuits()
        {
            TitleScreen title = game.BackToTitle();
            game.Step(120);

            // Before anyone takes control, Back from any pad, here pad two, requests an exit.
            game.Press(Buttons.Back, PlayerIndex.Two);
            Assert.True(game.TakeExitRequest());

            game.Press(Keys.Space);
            Assert.Equal(PlayerIndex.One, title.ControllingPlayer);
            Assert.True(HighscoreComponent.Global.Enabled);

            // Cancel gives control back and drops the loaded user data.
            game.Press(Keys.Escape);
            Assert.Null(title.ControllingPlayer);
            Assert.False(HighscoreComponent.Global.Enabled);
            // After cancelling, HighscoreComponent is disabled and userWantsToLoad_ is set.
            Assert.True(HighscoreComponent.Global.userWantsToLoad_);
            Assert.False(game.TakeExitRequest());
        }

        [Fact]
        public void APadWithNobodySignedInOpensTheSignIn()
        {
            TitleScreen title = game.BackToTitle();
            game.Step(120);
            // With no gamer on pad three, pressing A there leads to sign-in rather than giving pad
            // three control.
            SignedInGamer.SignOut(PlayerIndex.Three);

            game.Press(Buttons.A, PlayerIndex.Three);

            Assert.Null(title.ControllingPlayer);
            Assert.NotNull(Gamer.SignedInGamers[PlayerIndex.Three]);
        }

        [Fact]
        public void TheMenuOpensItsPagesAndAsksBeforeQuitting()
        {
            TitleScreen title = game.TakeControl();

            // The selection stays where it was on returning to the title, so each Down moves one
            // entry further: How to Play, then More Games, then Exit. Both Enter and Space select
            // an entry.
            game.Press(Keys.Down);
            game.Press(Keys.Space);
            Assert.IsType<HowToPlayScreen>(game.Top);
            game.Press(Keys.Escape);
            game.StepUntil<TitleScreen>();

            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            Assert.IsType<MoreGamesScreen>(game.Top);
            game.Press(Keys.Space);
            game.StepUntil<TitleScreen>();

            game.Press(Keys.Down);
            game.Press(Keys.Space);
            Assert.IsType<MessageBoxScreen>(game.Top);
            // Escape declines the quit box. Then the first Space picks Exit again and the second
            // confirms it, which requests the exit.
            game.Press(Keys.Escape);
            game.StepUntil<TitleScreen>();
            Assert.False(game.TakeExitRequest());
            game.Press(Keys.Space);
            game.Press(Keys.Space);
            Assert.True(game.TakeExitRequest());
        }

        [Fact]
        public void UnlockTellsALocalProfileItCannotBuyAndTheGameStaysInTrial()
        {
            game.TakeControl();
            // Five Downs reach the unlock entry, which answers with a MessageBoxScreen.
            for (int i = 0; i < 5; i++)
                game.Press(Keys.Down);

            game.Press(Keys.Space);

            Assert.IsType<MessageBoxScreen>(game.Top);
            Assert.True(Guide.IsTrialMode);
            // Opening the marketplace for a local profile leaves the game in trial mode.
            Guide.ShowMarketplace(PlayerIndex.One);
            Assert.True(Guide.IsTrialMode);
        }
    }
}
