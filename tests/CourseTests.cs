/*
 * Checks that every shipped course loads complete and that running reacts to each kind of tile.
 * The layout tests build a course from rows of digits, install it as course 0 and drive the shared
 * game's Player 1 directly, one 1/60 s update at a time. Distance on plain tiles serves as the
 * yardstick for boost, mud and ramp.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Run;
using Xunit;

namespace Run.Tests
{
    /// <summary>
    /// The "Game" collection shares the one GameFixture, and xUnit does not run tests of one
    /// collection in parallel.
    /// </summary>
    [Collection("Game")]
    public class CourseTests
    {
        readonly GameFixture game;

        public CourseTests(GameFixture game) { this.game = game; }

        [Fact]
        public void EveryCourseLoadsWholeWithItsThemeTimesAndCheckpoints()
        {
            for (int n = 0; n < 30; n++)
            {
                Course course = new Course(n, game.Game.GraphicsDevice);

                // An upper bound of 4 means five lanes.
                Assert.Equal(4, course.Tiles.GetUpperBound(0));
                Assert.True(course.Tiles.GetLength(1) > 20, "course " + n);
                Assert.All(course.Tiles.Cast<BaseTile>(), Assert.NotNull);
                Assert.InRange(course.themeNum, 0, 4);
                // Each later trophy time must be strictly smaller than the one before it.
                Assert.True(course.trophyTimes[0] > course.trophyTimes[1] && course.trophyTimes[1] > course.trophyTimes[2], "course " + n);
                Assert.NotEmpty(course.checkPoints);
                // Every checkpoint must name an existing row, and none may be row 0.
                Assert.All(course.checkPoints, c => Assert.InRange(c, 1, course.Tiles.GetUpperBound(1)));
            }
        }

        /// <summary>
        /// Player 1 on a course of the given rows, finish first, as a course file lists them.
        /// </summary>
        Player RunnerOn(params string[] rows)
        {
            // Course 0 is loaded only for its other fields; its tiles are replaced below.
            Course course = new Course(0, game.Game.GraphicsDevice);
            course.Tiles = new BaseTile[5, rows.Length];
            for (int row = 0; row < rows.Length; row++)
            {
                for (int lane = 0; lane < 5; lane++)
                {
                    // Lanes sit 10 apart, centred on x 0: lane 0 at -20, lane 2 at 0, lane 4 at
                    // 20. Row r sits at 10r.
                    Vector2 pos = new Vector2(-20 + lane * 10, 10 * row);
                    // Only the characters 0, 1, 2, 3 and 6 are mapped to tiles.
                    switch (rows[row][lane])
                    {
                        case '0': course.Tiles[lane, row] = new EmptyTile(pos); break;
                        case '1': course.Tiles[lane, row] = new StandardTile(pos); break;
                        case '2': course.Tiles[lane, row] = new RampTile(pos); break;
                        case '3': course.Tiles[lane, row] = new BoostTile(pos); break;
                        case '6': course.Tiles[lane, row] = new SlowTile(pos); break;
                    }
                }
            }
            // No checkpoints unless the test sets its own.
            course.checkPoints = new int[0];
            GameManager.gameCourses[0] = course;
            GameManager.gameState = GameState.GameStarted;

            Player runner = GameManager.gamePlayers[0];
            runner.Reset();
            // A fixed base speed lets runs on different tiles be compared.
            runner.courseBaseSpeed = 1.2f;
            return runner;
        }

        static string[] Rows(int count, string row)
        {
            string[] rows = new string[count];
            for (int i = 0; i < count; i++) rows[i] = row;
            return rows;
        }

        static void Run(Player runner, int updates)
        {
            // Each update is one 1/60 s step, as in the fixture's frames.
            GameTime step = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));
            for (int i = 0; i < updates; i++) runner.Update(step);
        }

        [Fact]
        public void BoostSpeedsUpMudSlowsDownAndARampLifts()
        {
            Player runner = RunnerOn(Rows(60, "11111"));
            Run(runner, 200);
            float plain = runner.coursePosition;

            runner = RunnerOn(Rows(60, "33333"));
            Run(runner, 200);
            Assert.True(runner.coursePosition > plain * 1.5f);

            runner = RunnerOn(Rows(60, "66666"));
            Run(runner, 200);
            Assert.True(runner.coursePosition < plain * 0.7f);

            runner = RunnerOn(Rows(60, "22222"));
            float highest = 0;
            // yPosition is sampled every frame to catch the top of the jump.
            for (int i = 0; i < 200; i++) { Run(runner, 1); highest = Math.Max(highest, runner.yPosition); }
            Assert.True(highest > 3);
            Assert.True(runner.coursePosition > plain);
        }

        [Fact]
        public void AGapDropsTheRunnerWhoIsPutBackAtTheLastCheckpoint()
        {
            string[] rows = Rows(60, "11111");
            // Rows 30 to 35 are emptied, making a gap six rows (60 units) long.
            for (int row = 30; row < 36; row++) rows[row] = "00000";
            Player runner = RunnerOn(rows);
            GameManager.gameCourses[0].checkPoints = new int[] { 20, 45 };
            // Row 45 is the nearest checkpoint behind the gap; rows count back from the last (59).
            float checkpoint = (59 - 45) * 10;

            bool fell = false;
            // Stops once the runner has fallen and landed again, or after 1000 frames.
            for (int i = 0; i < 1000 && !(fell && !runner.isFalling); i++)
            {
                Run(runner, 1);
                fell |= runner.isFalling;
            }

            Assert.True(fell);
            Assert.False(runner.isFalling);
            // Within 3 units short of 140, that is 137 to 140.
            Assert.InRange(runner.coursePosition, checkpoint - 3, checkpoint);
            Assert.Equal(0, runner.xPosition);
            Assert.Equal(0, runner.yPosition);
        }
    }
}
