/*
 * Tracks each player's input across frames for the screens. Update must run once a frame before
 * any query, because every query compares the current snapshot with the one before it. The
 * ScreenManager calls Update, then passes this object to the top screen's HandleInput. Queries
 * take a nullable player: a value checks only that slot, while null tries players One to Four in
 * order and reports the first player who pressed.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Run
{
    /// <summary>
    /// Reads the keyboard and the four gamepads each frame and keeps the last frame's states, so
    /// that new presses can be told from held buttons. The keyboard plays as player one.
    /// </summary>
    public class InputState
    {
        #region Fields

        /// <summary>
        /// Array slots map to PlayerIndex One to Four by cast.
        /// </summary>
        public const int MaxInputs = 4;

        /// <summary>
        /// Only slot 0 reads the real keyboard. Slots 1 to 3 always hold an empty state, so
        /// keyboard checks for those players never fire.
        /// </summary>
        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly GamePadState[] CurrentGamePadStates;

        public readonly KeyboardState[] LastKeyboardStates;
        public readonly GamePadState[] LastGamePadStates;

        /// <summary>
        /// Whether each pad has ever been seen connected, so that only a pad that was there can
        /// be unplugged.
        /// </summary>
        public readonly bool[] GamePadWasConnected;

        #endregion

        #region Initialization

        public InputState()
        {
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];

            LastKeyboardStates = new KeyboardState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];

            GamePadWasConnected = new bool[MaxInputs];
        }

        #endregion

        #region Public Methods

        public void Update()
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                // Shifting before reading keeps Last exactly one frame back. On the first Update
                // the Last entries are defaults with nothing down, so a key held at start reads as
                // a new press.
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = (i == 0) ? Keyboard.GetState() : new KeyboardState();
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                // The flag is only ever set, so a pad unplugged later keeps its flag true.
                if (CurrentGamePadStates[i].IsConnected)
                {
                    GamePadWasConnected[i] = true;
                }
            }
        }

        /// <summary>
        /// A key pressed this frame and not the last, by controllingPlayer or, for null, by any
        /// player; playerIndex tells who pressed it.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer,
                                            out PlayerIndex playerIndex)
        {
            // When a player is given, playerIndex is that player even if the result is false.
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                return (CurrentKeyboardStates[i].IsKeyDown(key) &&
                        LastKeyboardStates[i].IsKeyUp(key));
            }

            // The || chain stops at the first player who pressed, so playerIndex names that
            // player. If nobody pressed, it ends as Four.
            return (IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
                    IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
                    IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
                    IsNewKeyPress(key, PlayerIndex.Four, out playerIndex));
        }

        /// <summary>
        /// The button counterpart of IsNewKeyPress. For player one the keyboard stands in for
        /// the pad: Space for A, Enter for Start, Escape for B and Back, the arrows for the
        /// D-pad and the left stick.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer,
                                                     out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                Keys key = KeyFor(button);
                PlayerIndex keyPlayer;

                // Either the pad button or its key counts as newly pressed. Since only slot 0 has
                // a keyboard, the key half can only be true for player one. keyPlayer equals
                // playerIndex and is dropped.
                return (CurrentGamePadStates[i].IsButtonDown(button) &&
                        LastGamePadStates[i].IsButtonUp(button)) ||
                       (key != Keys.None && IsNewKeyPress(key, playerIndex, out keyPlayer));
            }

            return (IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
                    IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
                    IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                    IsNewButtonPress(button, PlayerIndex.Four, out playerIndex));
        }

        public bool IsMenuSelect(PlayerIndex? controllingPlayer,
                                 out PlayerIndex playerIndex)
        {
            // With a null player, all four players are tried for A before any player is tried for
            // Start.
            return IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        public bool IsMenuCancel(PlayerIndex? controllingPlayer,
                                 out PlayerIndex playerIndex)
        {
            return IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            return IsNewPress(Buttons.DPadUp, Buttons.LeftThumbstickUp, controllingPlayer);
        }

        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            return IsNewPress(Buttons.DPadDown, Buttons.LeftThumbstickDown, controllingPlayer);
        }

        public bool IsMenuLeft(PlayerIndex? controllingPlayer)
        {
            return IsNewPress(Buttons.DPadLeft, Buttons.LeftThumbstickLeft, controllingPlayer);
        }

        public bool IsMenuRight(PlayerIndex? controllingPlayer)
        {
            return IsNewPress(Buttons.DPadRight, Buttons.LeftThumbstickRight, controllingPlayer);
        }

        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            return IsNewPress(Buttons.Back, Buttons.Start, controllingPlayer);
        }

        #endregion

        /// <summary>
        /// Passes on only whether either button was newly pressed. The player who pressed is
        /// discarded.
        /// </summary>
        bool IsNewPress(Buttons first, Buttons second, PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewButtonPress(first, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(second, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Escape serves B and Back, so one Escape press fires both cancel and pause. Each arrow
        /// serves both the D-pad and the stick direction.
        /// </summary>
        static Keys KeyFor(Buttons button)
        {
            switch (button)
            {
                case Buttons.A: return Keys.Space;
                case Buttons.Start: return Keys.Enter;
                case Buttons.B:
                case Buttons.Back: return Keys.Escape;
                case Buttons.DPadUp:
                case Buttons.LeftThumbstickUp: return Keys.Up;
                case Buttons.DPadDown:
                case Buttons.LeftThumbstickDown: return Keys.Down;
                case Buttons.DPadLeft:
                case Buttons.LeftThumbstickLeft: return Keys.Left;
                case Buttons.DPadRight:
                case Buttons.LeftThumbstickRight: return Keys.Right;
                default: return Keys.None;
            }
        }
    }
}
