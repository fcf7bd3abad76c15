#region Using Statements
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
#endregion
#endregion

namespace Run
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        //background course
        Course bgcourse;
        float coursePosition;

        bool PrevTrialMode;

        MenuEntry playGameMenuEntry;
        MenuEntry tutorialMenuEntry;
        MenuEntry exitMenuEntry;
        MenuEntry unlockMenuEntry;

        #region Initialization
        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen()
            : base("Main Menu")
        {
            // Create our menu entries.
            playGameMenuEntry = new MenuEntry("Play Game");
            tutorialMenuEntry = new MenuEntry("Tutorial");
            unlockMenuEntry = new MenuEntry("Unlock Full Game");
            exitMenuEntry = new MenuEntry("Exit");

            // Hook up menu event handlers.
            playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            tutorialMenuEntry.Selected += TutorialMenuEntrySelected;
            unlockMenuEntry.Selected += UnlockMenuEntrySelected;
            // Exit shares the cancel path, so choosing it shows the same confirmation box as
            // pressing cancel.
            exitMenuEntry.Selected += OnCancel;
        }

        /// <summary>
        /// take care of any behind the scene setup
        /// </summary>
        public override void LoadContent()
        {
            GameManager.cameraPosition = new Vector3(0f, 25, 30);
            // The camera looks straight down the negative Z axis from 25 units up. The 1 to 10000
            // depth range covers the far look-at point.
            GameManager.View = Matrix.CreateLookAt(GameManager.cameraPosition, new Vector3(0f, 0f, -10000), Vector3.Up);
            GameManager.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(80.0f), ((float)ScreenManager.GraphicsDevice.Viewport.Width / ScreenManager.GraphicsDevice.Viewport.Height), 1.0f, 10000.0f);
            
            // A random theme and layout are picked each time the menu loads. The float range is
            // truncated to an int.
            bgcourse = new Course((int)GameManager.RandomBetween(0f, 15f), ScreenManager.GraphicsDevice);

            // The menu only has entries while a player is in control. With no controlling player,
            // Draw shows "Press Start" and HandleInput waits for a press, then fills the list.
            if (ControllingPlayer != null)
            {
              MenuEntries.Add(playGameMenuEntry);
              MenuEntries.Add(tutorialMenuEntry);

              if (Guide.IsTrialMode)
                MenuEntries.Add(unlockMenuEntry);

              MenuEntries.Add(exitMenuEntry);
            }
            PrevTrialMode = Guide.IsTrialMode;
            base.LoadContent();
        }

        #endregion

        #region Update and Draw
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            //update course display
            coursePosition += 2f;
            // Once the position passes the last tile column times 10, it jumps back to -600 so the
            // backdrop course scrolls in a loop. At 2 units per frame, 100 columns (upper bound
            // 99) take (990 + 600) / 2 = 795 frames per lap.
            if (coursePosition > (bgcourse.Tiles.GetUpperBound(1) * 10))
            {
                coursePosition = -600;
            }
            // Guide.IsTrialMode can turn false while this screen is open, after a purchase made
            // through the marketplace. PrevTrialMode is the value from the last frame, so this
            // branch runs once, on the first frame after the change.
            if (Guide.IsTrialMode == false && PrevTrialMode == true)
            {
                //This user must have just upgraded the game, remove the unlock entry from the menu
                MenuEntries.Remove(unlockMenuEntry);
                // The entries after the unlock entry each move up one place when it is removed.
                // Resetting the selection keeps the index inside the shorter list.
                selectedEntry = 0;
            }
            PrevTrialMode = Guide.IsTrialMode;


 	        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// This gets called often to draw objects on the screen
        /// </summary>
        /// <param name="gameTime">the time since the last call</param>
        public override void Draw(GameTime gameTime)
        {
            // The theme is drawn first so that the course, the prompt and the menu entries are
            // layered on top of it.
            DrawTheme(bgcourse.themeNum, false);
            bgcourse.Draw(gameTime, ScreenManager.SpriteBatch, ScreenManager.GraphicsDevice, coursePosition, GameManager.View, GameManager.Projection);
            if (ControllingPlayer == null)
            {
                ScreenManager.SpriteBatch.Begin();
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "Press Start",
                        new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2),
                            Color.White, 0f, ScreenManager.Font.MeasureString("Press Start") / 2, 1f, SpriteEffects.None, 1f);
                ScreenManager.SpriteBatch.End();
            }
            base.Draw(gameTime);

            // While the screen is moving in or out, the finished frame is faded toward black by
            // the inverse of the transition alpha.
            if (TransitionPosition > 0f)
            {
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }

        private void DrawTheme(int theme, Boolean squish)
        {
            int _horizonWidth;
            int _horizonHeight;

            // Get some screen dimensions.
            Viewport viewport = GameManager.screenManager.GraphicsDevice.Viewport;
            // The background and horizon layers together fill the whole viewport.
            _horizonWidth = viewport.Width;
            _horizonHeight = GameManager.screenManager.GraphicsDevice.Viewport.Height;

            ScreenManager.SpriteBatch.Begin();

            //draw background of the current theme
            ScreenManager.SpriteBatch.Draw(GameContent.gameThemes[theme].Background, new Rectangle(0, 0, _horizonWidth, _horizonHeight), Color.White);
            ScreenManager.SpriteBatch.Draw(GameContent.gameThemes[theme].Horizon, new Rectangle(0, 0, _horizonWidth, _horizonHeight), Color.White);
            ScreenManager.SpriteBatch.End();
        }

        #endregion

        #region Handle Input
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            if (ControllingPlayer == null)
            {
                if (input.IsNewButtonPress(Buttons.A, null, out playerIndex) ||
                     input.IsNewKeyPress(Keys.Space, null, out playerIndex))
                {
                    // The first pad or keyboard that presses A or Space becomes the controlling
                    // player. The entries are rebuilt in the same order as in LoadContent, and the
                    // trial check is made again at that moment.
                    ControllingPlayer = playerIndex;
                    MenuEntries.Clear();
                    MenuEntries.Add(playGameMenuEntry);
                    MenuEntries.Add(tutorialMenuEntry);

                    if (Guide.IsTrialMode)
                       MenuEntries.Add(unlockMenuEntry);

                    MenuEntries.Add(exitMenuEntry);
                }
                // Back before anyone has taken control closes the game with no confirmation box.
                // Once a player is in control, the menu's cancel asks first.
                if (input.IsNewButtonPress(Buttons.Back, null, out playerIndex))
                {
                    ScreenManager.Game.Exit();
                }
            }
            else
            {

                base.HandleInput(input);
                // Only the controlling player's pad is read here, and the raw pressed state is
                // used instead of a new press. Releasing control empties the menu and returns to
                // the "Press Start" prompt.
                if (input.CurrentGamePadStates[(int)ControllingPlayer].Buttons.Back == ButtonState.Pressed)
                {
                    ControllingPlayer = null;
                    MenuEntries.Clear();
                }
            }
        }

        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Each of the four player slots starts the new match with zero wins.
            for (int i = 0; i != 4; ++i)
            {
                GameManager.gamePlayers[i].numWins = 0;
            }
            LoadingScreen.Load(ScreenManager, false, e.PlayerIndex, new LobbyScreen());


        }

        /// <summary>
        /// Event handler for when the Tutorial menu entry is selected.
        /// </summary>
        void TutorialMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
        }

        void UnlockMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // ControllingPlayer is never null here, because entries only exist while a player is
            // in control. Only that player's gamer is checked for purchase rights.
            SignedInGamer gamer = Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[(PlayerIndex)ControllingPlayer];
            if (gamer != null && gamer.Privileges.AllowPurchaseContent == true)
            {
                //Bring up the upgrade UI

                Guide.ShowMarketplace((PlayerIndex)ControllingPlayer);
            }
            else
            {
                //This user is not signed in, display a warning
                MessageBoxScreen messageBox = new MessageBoxScreen("An Xbox Live Silver or Gold account is required to unlock Run!", false);
                ScreenManager.AddScreen(messageBox, (PlayerIndex)ControllingPlayer);
            }
        }


        /// <summary>
        /// When the user cancels the main menu, ask if they want to exit the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Are you sure you want to exit the game?");

            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }


        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Exit();
        }

     
        #endregion
    }
}
