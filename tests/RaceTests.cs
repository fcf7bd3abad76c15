/*
 * Drives the whole game through the shared GameFixture, pressing keys and pad buttons and stepping
 * frames. It walks from the title to the lobby and into races, then reads the static GameManager
 * and HighscoreComponent state that the screens change. Because that state is shared across the
 * "Game" collection, each test sets or restores the parts it depends on, such as the last course
 * played, trophies and signed-in gamers.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Run;
using Xunit;

namespace Run.Tests
{
    [Collection("Game")]
    public class RaceTests
    {
        readonly GameFixture game;

        public RaceTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// From the title through Start Game to the lobby, on the first course.
        /// </summary>
        LobbyScreen Lobby()
        {
            // Resets the course choice so the lobby opens on course 0.
            GameManager.LastCoursePlayed = 0;
            game.TakeControl();
            game.Press(Keys.Space);
            return game.StepUntil<LobbyScreen>();
        }

        /// <summary>
        /// Space starts the race from the lobby. It then steps up to 600 frames until the countdown
        /// gives way to GameStarted, and returns the screen even if that never happens.
        /// </summary>
        GameplayScreen Race()
        {
            game.Press(Keys.Space);
            GameplayScreen race = game.StepUntil<GameplayScreen>();
            for (int i = 0; i < 600 && GameManager.gameState != GameState.GameStarted; i++)
                game.Step(1);
            return race;
        }

        [Fact]
        public void TheFirstCourseFinishesWithNoInputWinsATrophyAndItsTimeIsListed()
        {
            // Wins are set before entering the lobby so that the check below shows entering the
            // lobby clears them.
            GameManager.gamePlayers[2].numWins = 3;
            Lobby();
            Assert.Equal(0, GameManager.gamePlayers[2].numWins);
            Assert.Equal(GameState.Lobby, GameManager.gameState);
            // Clears course 0's trophy so that finishing is certain to award one and raise
            // numTrophies by exactly 1.
            GameManager.courseTrophies[0] = 0;
            int trophiesBefore = GameManager.numTrophies;
            Race();
            Player runner = GameManager.gamePlayers[0];
            // Eighteen frames after the start, the runner is already moving without any input.
            game.Step(18);
            Assert.Equal(AvatarState.Running, runner.avatarState);

            for (int i = 0; i < 6000 && !runner.finished; i++)
                game.Step(1);

            Assert.True(runner.finished);
            Assert.True(runner.finishTime > TimeSpan.Zero);
            Assert.InRange(runner.wonTrophy, 0, 2);
            // courseTrophies stores wonTrophy + 1, so 0 means no trophy. For example, wonTrophy 2
            // is stored as 3.
            Assert.Equal(runner.wonTrophy + 1, GameManager.courseTrophies[0]);
            Assert.Equal(trophiesBefore + 1, GameManager.numTrophies);
            TimeSpan time = runner.finishTime;

            // The finish screen stays for 5 s before the lobby loads.
            game.Step(290);
            Assert.IsType<GameplayScreen>(game.Top);
            game.StepUntil<LobbyScreen>();
            // Reads up to five entries from table 0. The returned count bounds the sort check,
            // which expects times in ascending order, fastest first.
            Highscore[] best = new Highscore[5];
            int count = HighscoreComponent.Global.GetHighscores(best, 0);
            Assert.Contains(best, h => h != null && h.Gamer == "Player 1" && h.Score == time.TotalSeconds);
            for (int i = 1; i < count; i++)
                Assert.True(best[i - 1].Score <= best[i].Score);

            // Giving control up drops the loaded times; taking it again reads them back.
            game.TakeControl();
            game.Press(Keys.Escape);
            game.Press(Keys.Space);
            game.Step(2);
            HighscoreComponent.Global.GetHighscores(best, 0);
            Assert.Contains(best, h => h != null && h.Score == time.TotalSeconds);
        }

        [Fact]
        public void ACourseIsPickedEscapePausesRetryRestartsTheCountdownAndExitGoesBackToTheLobby()
        {
            LobbyScreen lobby = Lobby();
            // Reads the private selectedCourse through reflection to keep hold of the course that
            // was being previewed before the selection moves.
            FieldInfo selectedCourse = typeof(LobbyScreen).GetField("selectedCourse", BindingFlags.NonPublic | BindingFlags.Instance);
            Course preview = (Course)selectedCourse.GetValue(lobby);
            // Right moves the selection to the next course, which is why LastCoursePlayed becomes
            // 1 once the race starts.
            game.Press(Keys.Right);
            // The course left behind is unloaded, its effects released.
            Assert.Null(preview.quadEffect);
            Race();
            Assert.Equal(1, GameManager.LastCoursePlayed);
            Assert.Equal(1, GameManager.gameCourses[0].courseNum);
            game.Step(30);
            Assert.True(GameManager.gamePlayers[0].coursePosition > 0);

            game.Press(Keys.Escape);
            Assert.IsType<PauseMenuScreen>(game.Top);
            // Entries are measured with the font they are drawn with, so they do not overlap.
            Assert.Equal(GameContent.Font3.LineSpacing, new MenuEntry("Retry").GetHeight((PauseMenuScreen)game.Top));
            // Down moves from the first pause entry to Retry, which reloads the race and puts it
            // back into CountDown with the runner's position at 0.
            game.Press(Keys.Down);
            game.Press(Keys.Space);
            game.StepUntil<GameplayScreen>();
            Assert.Equal(GameState.CountDown, GameManager.gameState);
            Assert.Equal(0, GameManager.gamePlayers[0].coursePosition);

            game.Press(Keys.Escape);
            // Two Downs reach Exit, which asks for confirmation in a MessageBoxScreen before
            // returning to the lobby.
            game.Press(Keys.Down);
            game.Press(Keys.Down);
            game.Press(Keys.Space);
            Assert.IsType<MessageBoxScreen>(game.Top);
            game.Press(Keys.Space);
            game.StepUntil<LobbyScreen>();
        }

        [Fact]
        public void LockedTiersCannotBeRacedAndCancelAsksBeforeTheTitle()
        {
            int trophies = GameManager.numTrophies;
            // With no trophies, the tier below is locked, so selecting it leaves the same lobby on
            // top. The finally block restores the count for later tests.
            GameManager.numTrophies = 0;
            try
            {
                LobbyScreen lobby = Lobby();
                game.Press(Keys.Down);
                game.Press(Keys.Space);
                game.Step(60);
                Assert.Same(lobby, game.Top);
            }
            finally
            {
                GameManager.numTrophies = trophies;
            }

            // Escape in the lobby asks first, and Space confirms the return to the title.
            game.Press(Keys.Escape);
            Assert.IsType<MessageBoxScreen>(game.Top);
            game.Press(Keys.Space);
            game.StepUntil<TitleScreen>();
        }

        [Fact]
        public void AJoinedPlayerCanLeaveTheLobbyOrTheRaceAndLosesItsPoints()
        {
            Lobby();
            Player second = GameManager.gamePlayers[1];
            second.Active = true;
            second.numWins = 2;

            // B from pad two asks that player to leave, and A confirms. This deactivates player
            // two and zeroes its wins while player one stays active.
            game.Press(Buttons.B, PlayerIndex.Two);
            Assert.IsType<MessageBoxScreen>(game.Top);
            game.Press(Buttons.A, PlayerIndex.Two);

            Assert.False(second.Active);
            Assert.Equal(0, second.numWins);
            Assert.True(GameManager.gamePlayers[0].Active);

            // Leave Game from the race's pause menu.
            second.Active = true;
            second.numWins = 2;
            Race();
            game.Press(Buttons.Start, PlayerIndex.Two);
            Assert.IsType<PauseMenuScreen>(game.Top);
            // DPadDown moves to Leave Game, the first A chooses it and the second A confirms it.
            game.Press(Buttons.DPadDown, PlayerIndex.Two);
            game.Press(Buttons.A, PlayerIndex.Two);
            game.Press(Buttons.A, PlayerIndex.Two);
            game.StepUntil<LobbyScreen>();

            Assert.False(second.Active);
            Assert.Equal(0, second.numWins);
        }

        [Fact]
        public void SigningOutDropsThePlayerAndSendsTheRestBack()
        {
            Lobby();
            GameManager.gamePlayers[1].Active = true;
            Race();
            try
            {
                // Signing out a joined player drops only that player and sends the race back to a
                // lobby still controlled by player one.
                SignedInGamer.SignOut(PlayerIndex.Two);
                Assert.False(GameManager.gamePlayers[1].Active);
                LobbyScreen lobby = game.StepUntil<LobbyScreen>();
                Assert.Equal(PlayerIndex.One, lobby.ControllingPlayer);

                // Signing out the controlling player returns to a title with no controller and
                // disables the highscores.
                SignedInGamer.SignOut(PlayerIndex.One);
                TitleScreen title = game.StepUntil<TitleScreen>();
                Assert.Null(title.ControllingPlayer);
                Assert.False(HighscoreComponent.Global.Enabled);

                // The race, the lobbies and the earlier titles are gone: signing the same player
                // out again leaves this title alone.
                Guide.ShowSignIn(1, false);
                SignedInGamer.SignOut(PlayerIndex.One);
                game.Step(120);
                Assert.Same(title, game.Top);
            }
            finally
            {
                // Signs a gamer back in so the tests that follow do not start signed out.
                Guide.ShowSignIn(1, false);
            }
        }
    }
}
