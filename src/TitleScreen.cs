/*
 * Title menu screen drawn over the first game theme, whose sky carries several drifting sprites.
 * Until a player takes control, Update spins and grows the cover art in and then enables a pulsing
 * Press Start prompt; a new A, Start or Space press from a signed-in gamer makes that pad the
 * controlling player and opens the menu. With control, up and down move selectedItem, Update eases
 * the selected item's scale up and the rest back down, and a select press dispatches by index,
 * while cancel hands control back. A sign-out handler clears that gamer's player slot and reloads
 * the title when the controlling player signs out.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Run.Audio;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace Run
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    internal class TitleScreen : GameScreen
    {
        #region Fields

        Course bgcourse;
        float coursePosition;
        /// <summary>
        /// Trial state seen on the previous update, used to notice the switch from trial to full.
        /// </summary>
        bool PrevTrialMode;
        #endregion

        MenuEntry playGameMenuEntry;
        MenuEntry tutorialMenuEntry;
        MenuEntry exitMenuEntry;
        MenuEntry unlockMenuEntry;

        Moveable[] moveables = new Moveable[5];
        /// <summary>
        /// Indexed by selectedItem: 0 play, 1 how to play, 2 other games, 3 exit, 4 unlock, which
        /// is shown only in trial mode.
        /// </summary>
        MenuItem[] menuItems = new MenuItem[5];

        /// <summary>
        /// Intro animation state of the cover art; the scale starts at 0 so the art grows from
        /// nothing.
        /// </summary>
        float coverRot = 0;
        float coverScale = 0;

        /// <summary>
        /// pressStart enables the join prompt and its input; open swaps the cover art for the menu.
        /// </summary>
        bool pressStart = false;
        bool open = false;

        int selectedItem = 0;

        #region Initialization


        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public TitleScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // SignedOut is a static event, so it keeps this screen referenced until UnloadContent
            // removes the handler.
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);

            
        }

        void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            // The slot is reset for whichever gamer signed out, controlling or not.
            GameManager.gamePlayers[(int)e.Gamer.PlayerIndex].Active = false;
            GameManager.gamePlayers[(int)e.Gamer.PlayerIndex].avatarRenderer = null;
            GameManager.gamePlayers[(int)e.Gamer.PlayerIndex].numWins = 0;

            if (e.Gamer.PlayerIndex == ControllingPlayer && ControllingPlayer != null)
            {
                // Nuke the user data
                HighscoreComponent.Global.Enabled = false;
                HighscoreComponent.Global.storage_ = null;

                // A fresh TitleScreen with no controlling player restarts the intro and the Press
                // Start step.
                LoadingScreen.Load(ScreenManager, false, null, new TitleScreen());
                


            }
        }
        #endregion

        public override void LoadContent()
        {
            PrevTrialMode = Guide.IsTrialMode;

            for(int i=0; i<= moveables.GetUpperBound(0); i++)
            {
                moveables[i] = new Moveable();
                // The spawn rectangle is used as two pairs of bounds: X and Width bound the X
                // coordinate, Y and Height the Y coordinate.
                moveables[i].Position.X = GameManager.RandomBetween(GameContent.gameThemes[0].MoveableSpawnRect.X, GameContent.gameThemes[0].MoveableSpawnRect.Width);
                moveables[i].Position.Y = GameManager.RandomBetween(GameContent.gameThemes[0].MoveableSpawnRect.Y, GameContent.gameThemes[0].MoveableSpawnRect.Height);

                moveables[i].Speed.X = GameManager.RandomBetween(GameContent.gameThemes[0].MoveableXSpeedClamp.X, GameContent.gameThemes[0].MoveableXSpeedClamp.Y);
                moveables[i].Speed.Y = GameManager.RandomBetween(GameContent.gameThemes[0].MoveableYSpeedClamp.X, GameContent.gameThemes[0].MoveableYSpeedClamp.Y);
            }

            menuItems[0] = new MenuItem(GameContent.menuStartGame);
            menuItems[1] = new MenuItem(GameContent.menuHowToPlay);
            menuItems[2] = new MenuItem(GameContent.menuOtherGames);
            menuItems[3] = new MenuItem(GameContent.menuExit);
            menuItems[4] = new MenuItem(GameContent.menuUnlock);


            // A screen created with a controlling player goes straight to the menu, skipping the
            // cover art.
            if (ControllingPlayer != null)
            {
                open = true;
            }

            

            // PlayTitleMusic ignores a track already playing, so coming back to this screen does
            // not restart it.
            Audio.Audio.PlayTitleMusic();

            // Call base class' method.
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            SignedInGamer.SignedOut -= SignedInGamer_SignedOut;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // When trial mode ends while the unlock item is selected, the selection returns to 0,
            // because item 4 is no longer drawn or reachable. This check has to come before
            // PrevTrialMode is refreshed.
            if ((!Guide.IsTrialMode && PrevTrialMode) && (selectedItem == 4))
            {
                selectedItem = 0;
            }

            PrevTrialMode = Guide.IsTrialMode;

            // The scale rises 0.01 per update, so the art reaches full size after about 100
            // updates, spinning 0.3 radians each time; at full size it keeps spinning until the
            // angle passes 6, then settles at 6.15, about 0.13 radians short of a full turn.
            if (coverScale < 1) { coverScale += 0.01f; coverRot += 0.3f; }
            if (coverScale >= 1)
            {
                if (coverRot < 6) { coverRot += 0.3f; }
                else
                {
                    coverRot = 6.15f;
                    // This settled branch runs on every later update, so without a controlling
                    // player the prompt stays enabled.
                    if (ControllingPlayer == null) { pressStart = true; }
                    else { open = true; }
                }
            }

            // Wraps the angle after each full turn of 2π, about 6.28; the settled 6.15 stays below
            // it.
            if (coverRot > (float)(Math.PI * 2)) { coverRot = 0; }


            for (int i = 0; i <= moveables.GetUpperBound(0); i++)
            {
                moveables[i].Position.X += moveables[i].Speed.X;
                moveables[i].Position.Y += moveables[i].Speed.Y;

                // A sprite is recycled only once it is fully past the left edge, at an X below
                // minus its own width.
                if (moveables[i].Position.X < -GameContent.gameThemes[0].Moveable.Width) { RespawnMoveable(i); }
            }

            // The selected item grows 0.02 per update until it reaches 1.15 or more, e.g. 1.00 to
            // about 1.16 in eight steps; every other item shrinks back while above 1.
            if (menuItems[selectedItem].scale < 1.15f) { menuItems[selectedItem].scale += 0.02f; }
            for (int i = 0; i < menuItems.Length; i++)
            {
                if ((i != selectedItem) && (menuItems[i].scale > 1)) { menuItems[i].scale -= 0.02f; }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Same as the seeding in LoadContent, but positions come from MoveableRespawnRect, again
        /// read as two pairs of bounds.
        /// </summary>
        public void RespawnMoveable(int i)
        {
            moveables[i].Position.X = GameManager.RandomBetween(GameContent.gameThemes[0].MoveableRespawnRect.X, GameContent.gameThemes[0].MoveableRespawnRect.Width);
            moveables[i].Position.Y = GameManager.RandomBetween(GameContent.gameThemes[0].MoveableRespawnRect.Y, GameContent.gameThemes[0].MoveableRespawnRect.Height);

            moveables[i].Speed.X = GameManager.RandomBetween(GameContent.gameThemes[0].MoveableXSpeedClamp.X, GameContent.gameThemes[0].MoveableXSpeedClamp.Y);
            moveables[i].Speed.Y = GameManager.RandomBetween(GameContent.gameThemes[0].MoveableYSpeedClamp.X, GameContent.gameThemes[0].MoveableYSpeedClamp.Y);
        }

        public override void Draw(GameTime gameTime)
        {

            // The theme is drawn in its own batch first, so everything after it appears on top.
            DrawTheme(0, false);

            if (!ControllingPlayer.HasValue)
            {
                ScreenManager.SpriteBatch.Begin();

                ScreenManager.SpriteBatch.End();
            }

            if (!open)
            {
                ScreenManager.SpriteBatch.Begin();

                // The origin at the texture's centre makes the spin and growth pivot around its
                // middle, placed at (640, 360).
                ScreenManager.SpriteBatch.Draw(GameContent.titleCoverArt, new Vector2(640, 360), null, Color.White, coverRot,
                    new Vector2(GameContent.titleCoverArt.Width/2, GameContent.titleCoverArt.Height/2), coverScale, SpriteEffects.None, 1);


                ScreenManager.SpriteBatch.End();
            }
            else
            {
                // BackToFront sorts by layer depth: the backdrop at 1 goes behind, unselected
                // items at 0.5 next, and the selected item at 0 on top, so its enlarged texture
                // overlaps its neighbours.
                ScreenManager.SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

                ScreenManager.SpriteBatch.Draw(GameContent.titleContents, Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                // Trial mode starts 50 higher to fit the fifth item: rows fall at Y 200, 305, 410,
                // 515, 620 in trial and 250, 355, 460, 565 otherwise.
                Vector2 drawpos = new Vector2(640, Guide.IsTrialMode ? 200 : 250);

                for (int i = 0; i < menuItems.Length; i++)
                {
                    // Item 4 is skipped outside trial mode; being last, its absence does not shift
                    // the others.
                    if ((i != 4) || (Guide.IsTrialMode))
                    {
                        ScreenManager.SpriteBatch.Draw(menuItems[i].tex, drawpos, null, Color.White, -0.14f,
                            new Vector2(menuItems[i].tex.Width / 2, menuItems[i].tex.Height / 2), menuItems[i].scale, SpriteEffects.None, (i == selectedItem) ? 0 : 0.5f);
                        drawpos += new Vector2(15, 105);
                    }
                }
                    

                ScreenManager.SpriteBatch.End();
            }

            ScreenManager.SpriteBatch.Begin();

            if (pressStart)
            {
                // A scale of 1 + sin(2t)/4 pulses between 0.75 and 1.25, one cycle about every
                // 3.14 seconds.
                DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font3, "Press Start", new Vector2(640, 500), true, Color.Black, Color.White, 1 + (float)(Math.Sin(gameTime.TotalGameTime.TotalSeconds * 2) / 4));
            }

            ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);

            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        /// <summary>
        /// The background is stretched to the viewport, the moveables are drawn at native size over
        /// it, then the horizon is stretched on top, so the sprites pass between the two layers.
        /// </summary>
        private void DrawTheme(int theme, bool squish)
        {
            int BgWidth, BgHeight;
            
          
            Viewport viewport = GameManager.screenManager.GraphicsDevice.Viewport;
            BgWidth = viewport.Width;
            BgHeight = GameManager.screenManager.GraphicsDevice.Viewport.Height;


            ScreenManager.SpriteBatch.Begin();
            
            ScreenManager.SpriteBatch.Draw(GameContent.gameThemes[theme].Background, new Rectangle(0, 0, BgWidth, BgHeight), Color.White);

            for (int i = 0; i <= moveables.GetUpperBound(0); i++)
            {
                ScreenManager.SpriteBatch.Draw(GameContent.gameThemes[theme].Moveable, new Rectangle((int)moveables[i].Position.X, (int)moveables[i].Position.Y,
                    GameContent.gameThemes[theme].Moveable.Width, GameContent.gameThemes[theme].Moveable.Height), Color.White);
            }
            ScreenManager.SpriteBatch.Draw(GameContent.gameThemes[theme].Horizon, new Rectangle(0, 0, BgWidth, BgHeight), Color.White);

            ScreenManager.SpriteBatch.End();
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // Without a controlling player any pad may press; the out playerIndex tells which one
            // did.
            if (!ControllingPlayer.HasValue)
            {
                if (pressStart)
                {
                    if (input.IsNewButtonPress(Buttons.A, null, out playerIndex) || input.IsNewButtonPress(Buttons.Start, null, out playerIndex) || input.IsNewKeyPress(Keys.Space, null, out playerIndex))
                    {
                        // Only a signed-in gamer can take control; otherwise the system sign-in is
                        // shown with one pane and without limiting it to online profiles.
                        if (Gamer.SignedInGamers[playerIndex] != null)
                        {
                            ControllingPlayer = playerIndex;
                            open = true;
                            pressStart = false;
                            HighscoreComponent.Global.Enabled = true;
                        }
                        else
                        {
                            Guide.ShowSignIn(1, false);
                        }
                        
                    }
                }

                // Back from any pad exits the game, even during the cover intro.
                if(input.IsNewButtonPress(Buttons.Back, null, out playerIndex))
                {
                    this.ScreenManager.Game.Exit();
                }
            }
            else 
            {
                base.HandleInput(input);

                // Cancel hands control back: the menu closes, the prompt returns, the highscore
                // component is disabled with its storage dropped and its load and first-run flags
                // set again, and trophies are marked as not loaded.
                if (input.IsMenuCancel(ControllingPlayer, out playerIndex)) 
                {
                    ControllingPlayer = null;
                    open = false;
                    pressStart = true;

                    HighscoreComponent.Global.Enabled = false;
                    HighscoreComponent.Global.storage_ = null;
                    HighscoreComponent.Global.userWantsToLoad_ = true;
                    GameManager.trophiesLoaded = false;
                    HighscoreComponent.Global.firstRun = true;



                }

                if (input.IsMenuDown(ControllingPlayer))
                {
                    // The highest reachable index is 4 in trial mode, so unlock can be selected,
                    // and 3 otherwise.
                    int max = (Guide.IsTrialMode) ? 4 : 3;
                    if (selectedItem < max)
                    {
                        selectedItem++;
                        // The hover sound plays only when the selection actually moves, not when
                        // it is already at an end.
                        Audio.Audio.MenuHover();
                    }

                }

                if (input.IsMenuUp(ControllingPlayer))
                {
                    if(selectedItem > 0)
                    {
                        selectedItem--;
                        Audio.Audio.MenuHover();
                    }
                    
                }

                if (input.IsMenuSelect(ControllingPlayer, out playerIndex)) 
                {
                    switch (selectedItem)
                    {
                        case 0: // play 
                            

                            // Win counts of the four player slots are cleared before going to the
                            // lobby.
                            for (int num = 0; num < 4; num++)
                            {
                                GameManager.gamePlayers[num].numWins = 0;
                            }
                            Audio.Audio.MenuSelect();
                            LoadingScreen.Load(this.ScreenManager, false, ControllingPlayer, new LobbyScreen());
                            break;

                        case 1: // how to play
                            // Unlike play, these screens are added with AddScreen instead of going
                            // through LoadingScreen.Load.
                            this.ScreenManager.AddScreen(new HowToPlayScreen(), ControllingPlayer);
                            break;

                        case 2: // more games
                            this.ScreenManager.AddScreen(new MoreGamesScreen(), ControllingPlayer);
                            break;

                        case 3: // exit
                            // The game exits only when the box raises Accepted, which calls
                            // ConfirmExitMessageBoxAccepted.
                            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Are you sure you want to exit the game?");
                            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;
                            this.ScreenManager.AddScreen(confirmExitMessageBox, ControllingPlayer);
                            break;

                        case 4: // unlock
                            // The marketplace opens only if the controlling gamer may purchase
                            // content; otherwise a message box explains the account requirement.
                            if (Gamer.SignedInGamers[ControllingPlayer.Value].Privileges.AllowPurchaseContent)
                            {
                                Guide.ShowMarketplace(ControllingPlayer.Value);
                            }
                            else
                            {
                                MessageBoxScreen msgBoxScreen = new MessageBoxScreen("An Xbox Live Silver or Gold account is required to unlock Run!", false);
                                this.ScreenManager.AddScreen(msgBoxScreen, ControllingPlayer.Value);
                            }
                            break;
                    }
                }
            }
        }

        void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
        }

        /// <summary>
        /// Event handler for when the Tutorial menu entry is selected.
        /// </summary>
        void TutorialMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            
        }

        void UnlockMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            this.ScreenManager.Game.Exit();
        }

        /// <summary>
        /// Draws an outline: four copies in bcol offset one pixel diagonally, then the text in fcol
        /// on top. With centered set, the origin is half the measured size, so pos marks the text's
        /// centre.
        /// </summary>
        private void DrawStrokedFont(SpriteBatch sb, SpriteFont sf, string text, Vector2 pos, bool centered, Color bcol, Color fcol, float scale)
        {
            sb.DrawString(sf, text, pos + new Vector2(-1, -1), bcol, 0, (centered) ? new Vector2(sf.MeasureString(text).X / 2, sf.MeasureString(text).Y / 2) : Vector2.Zero, scale, SpriteEffects.None, 0);
            sb.DrawString(sf, text, pos + new Vector2(1, -1), bcol, 0, (centered) ? new Vector2(sf.MeasureString(text).X / 2, sf.MeasureString(text).Y / 2) : Vector2.Zero, scale, SpriteEffects.None, 0);
            sb.DrawString(sf, text, pos + new Vector2(-1, 1), bcol, 0, (centered) ? new Vector2(sf.MeasureString(text).X / 2, sf.MeasureString(text).Y / 2) : Vector2.Zero, scale, SpriteEffects.None, 0);
            sb.DrawString(sf, text, pos + new Vector2(1, 1), bcol, 0, (centered) ? new Vector2(sf.MeasureString(text).X / 2, sf.MeasureString(text).Y / 2) : Vector2.Zero, scale, SpriteEffects.None, 0);
            sb.DrawString(sf, text, pos, fcol, 0, (centered) ? new Vector2(sf.MeasureString(text).X / 2, sf.MeasureString(text).Y / 2) : Vector2.Zero, scale, SpriteEffects.None, 0);
        }
    }
}
