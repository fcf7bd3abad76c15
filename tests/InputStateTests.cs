/*
 * Checks how InputState turns stored keyboard and gamepad states into menu actions. The tests
 * write its per-player state arrays directly and then ask the menu queries whether an action fired
 * and for which player. The keyboard answers only as player one. A key held in both the last and
 * the current state does not count as a press.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Run;
using Xunit;

namespace Run.Tests
{
    public class InputStateTests
    {
        static InputState Pressing(params Keys[] keys)
        {
            InputState input = new InputState();
            // Only slot 0 is set, so these keys are read as player one's keyboard, and the last
            // states are left as constructed.
            input.CurrentKeyboardStates[0] = new KeyboardState(keys);
            return input;
        }

        [Fact]
        public void TheKeyboardPlaysAsPlayerOneOnly()
        {
            PlayerIndex who;

            Assert.True(Pressing(Keys.Space).IsMenuSelect(null, out who));
            Assert.Equal(PlayerIndex.One, who);
            Assert.False(Pressing(Keys.Space).IsMenuSelect(PlayerIndex.Two, out who));
            Assert.True(Pressing(Keys.Enter).IsNewButtonPress(Buttons.Start, PlayerIndex.One, out who));
            Assert.True(Pressing(Keys.Escape).IsMenuCancel(PlayerIndex.One, out who));
            Assert.True(Pressing(Keys.Escape).IsPauseGame(PlayerIndex.One));
            Assert.True(Pressing(Keys.Left).IsMenuLeft(PlayerIndex.One));
            Assert.False(Pressing(Keys.Left).IsMenuRight(PlayerIndex.One));
        }

        [Fact]
        public void OnlyANewPressCounts()
        {
            InputState input = Pressing(Keys.Down);
            // With Down held in both the last and the current state, the key is held rather than
            // newly pressed, so IsMenuDown answers false.
            input.LastKeyboardStates[0] = new KeyboardState(Keys.Down);
            PlayerIndex who;

            Assert.False(input.IsMenuDown(PlayerIndex.One));

            // Slot 2 is player three's pad. With a null controlling player, any player may cancel,
            // and who reports the pad that did, here PlayerIndex.Three.
            input.CurrentGamePadStates[2] = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(Buttons.B), new GamePadDPad());
            Assert.True(input.IsMenuCancel(null, out who));
            Assert.Equal(PlayerIndex.Three, who);
        }
    }
}
