/*
 * Runs the pre-race lobby, where up to four local players join or leave and the controlling player
 * picks a course from a grid of tiers that unlock as trophies are won. LoadContent builds the tier
 * layout, loads the preview course, hooks up high scores and sets the shared camera; Update eases
 * the grid's scroll, fades and box sizes and advances the preview scroll; HandleInput turns pad
 * and menu input into joins, leaves, grid moves and screen changes; Draw renders the backdrop,
 * each player's panel, the course grid, the live preview and the score tables. Several methods
 * overwrite GameManager.View, Projection and cameraPosition, so each drawing step sets the camera
 * it needs just before using it. A course is always addressed as tier * 5 + course, so tier 2,
 * course 3 is course 13.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Run.Audio;

namespace Run
{
    /// <summary>
    /// Lobby screen: owns the selection state and the preview course, and reads and writes player
    /// state held in GameManager.gamePlayers.
    /// </summary>
    class LobbyScreen : GameScreen
    {

        /// <summary>
        /// Created on first LoadContent and emptied in UnloadContent.
        /// </summary>
        ContentManager content;
        /// <summary>
        /// The course shown in the small preview; LoadCourse unloads it before replacing it, and
        /// locked tiers keep the previous one.
        /// </summary>
        Course selectedCourse;

        /// <summary>
        /// One 540x360 panel per player slot, filled in by SetupViewports and indexed by player
        /// index.
        /// </summary>
        Viewport[] viewPorts = new Viewport[4];
        /// <summary>
        /// Screen rectangle for the preview, recomputed each Update so it follows the selected box
        /// as the grid scrolls.
        /// </summary>
        Viewport courseViewport = new Viewport();

        /// <summary>
        /// Draws the player shadows; it is given its View and Projection once in LoadContent, and
        /// because Matrix is a struct those values do not follow later changes to GameManager.View.
        /// </summary>
        BasicEffect quadEffect;
        VertexDeclaration quadVertexDecl;
        Quad shadowQuad = new Quad(Vector3.Zero, Vector3.Up, Vector3.Backward, 10, 10);

        float coursePosition = -100;  //This is used to scroll thourgh the course in the select course screen

        
        /// <summary>
        /// Highest tier index that can be played, derived in LoadContent as numTrophies / 4; tiers
        /// above it show a padlock and cannot be loaded or started.
        /// </summary>
        int unlockedTier = 1;


        /// <summary>
        /// Per-box animation state in the course grid; only scale is used, and Update keeps it
        /// between 0.5 and 1.
        /// </summary>
        class CourseBox
        {

            public float scale = 0.7f;
            

        }

        /// <summary>
        /// One row of five course boxes: pos is the row's resting offset, alpha its current
        /// opacity.
        /// </summary>
        class Tier
        {
            public Vector2 pos;
            public float alpha;
            public CourseBox[] boxes = new CourseBox[5];
        }

        /// <summary>
        /// Ten rows are built, but Update and Draw only touch the first six, and navigation limits
        /// currentTier to 0..5.
        /// </summary>
        Tier[] gameTiers = new Tier[10];
        /// <summary>
        /// Grid selection: currentTier is the row (0..5) and currentCourse the column (0..4).
        /// </summary>
        int currentTier, currentCourse;

        /// <summary>
        /// Scroll offset that eases toward the selected tier's pos; every grid item is drawn at its
        /// tier pos minus this value.
        /// </summary>
        Vector2 tiersPos = Vector2.Zero;
       


        /// <summary>
        /// Found in LoadContent; its HighscoresChanged event refills the highscores array.
        /// </summary>
        HighscoreComponent hsc_;
        /// <summary>
        /// Holds up to five best times for the selected course; numhighscores says how many entries
        /// are valid.
        /// </summary>
        Highscore[] highscores = new Highscore[5];
        int numhighscores;


        /// <summary>
        /// Sets the fade-in and fade-out times and subscribes to sign-out at construction;
        /// UnloadContent removes the subscription.
        /// </summary>
        public LobbyScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
        }

        /// <summary>
        /// Handles a profile signing out: the matching player slot is deactivated and its avatar
        /// and wins are cleared.
        /// </summary>
        void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {


            GameManager.gamePlayers[(int)e.Gamer.PlayerIndex].Active = false;
            GameManager.gamePlayers[(int)e.Gamer.PlayerIndex].avatarRenderer= null;
            
            GameManager.gamePlayers[(int)e.Gamer.PlayerIndex].numWins = 0;



            // If the controlling player signs out the lobby cannot continue, so high score saving
            // is switched off and the game goes back to the title screen.
            if (e.Gamer.PlayerIndex == ControllingPlayer)
            {
                
                HighscoreComponent.Global.Enabled = false;
                HighscoreComponent.Global.storage_ = null;

                this.ScreenManager.Game.ResetElapsedTime();
                LoadingScreen.Load(ScreenManager, false, null,
                                             new TitleScreen());
              
            }
        }

        /// <summary>
        /// Predicate passed to HighscoreComponent.Find to pick out the high score component among
        /// the game components.
        /// </summary>
        protected static bool FilterHighscore(IGameComponent gc)
        {
            return gc is HighscoreComponent;
        }

        /// <summary>
        /// Prepares the lobby each time the screen is loaded: resets player state, builds the grid,
        /// restores the last selection and hooks up high scores.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }
            // The controlling player is marked active before all four slots are reset.
            GameManager.gameState = GameState.Lobby;

            GameManager.gamePlayers[(int)ControllingPlayer].Active = true;

            GameManager.gamePlayers[0].Reset();
            GameManager.gamePlayers[1].Reset();
            GameManager.gamePlayers[2].Reset();
            GameManager.gamePlayers[3].Reset();

            // Must run before quadEffect is created, because the effect copies the View and
            // Projection that SetupViewports sets, which match the camera Draw uses for the player
            // panels.
            SetupViewports();

            quadEffect = new BasicEffect(ScreenManager.GraphicsDevice);
            quadEffect.World = Matrix.Identity;
            quadEffect.View = GameManager.View;
            quadEffect.Projection = GameManager.Projection;
            quadEffect.TextureEnabled = true;

            // Each tier sits 60 pixels below the previous one (tier 0 at y 360, tier 1 at 420),
            // starts invisible and has every box at the minimum scale of 0.5.
            for(int i = 0; i < 10; i ++)
            {
                gameTiers[i] = new Tier();
                gameTiers[i].pos = new Vector2(0, 360 + (i * 60));
                gameTiers[i].alpha = 0;

                for (int j = 0; j < 5; j++)
                {
                    gameTiers[i].boxes[j] = new CourseBox();
                    gameTiers[i].boxes[j].scale = 0.5f;
               
                }
            }

            // Course preview camera, with the aspect ratio of the full screen at this point; Draw
            // sets it again for the preview viewport.
            GameManager.cameraPosition = new Vector3(0.0f, 20.0f, 20.0f);
            GameManager.View = Matrix.CreateLookAt(GameManager.cameraPosition, new Vector3(0, 0, -10000), Vector3.Up);
            GameManager.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(80.0f), 
                ((float)ScreenManager.GraphicsDevice.Viewport.Width) /
                ScreenManager.GraphicsDevice.Viewport.Height, 1.0f, 10000.0f);



            // Restores the selection from the last course played; for course 12 this gives tier 2,
            // column 2, shown as label 3-3.
            currentTier = GameManager.LastCoursePlayed / 5;
            currentCourse = GameManager.LastCoursePlayed % 5;


            // Loads the same course the selection points at, so the preview matches the restored
            // selection.
            selectedCourse = new Course(GameManager.LastCoursePlayed, ScreenManager.GraphicsDevice);

            hsc_ = HighscoreComponent.Find(ScreenManager.Game.Components, FilterHighscore) as HighscoreComponent;

            // The lobby needs the high score component; without it loading fails here.
            if (hsc_ == null) throw new InvalidOperationException("You must have initialized the highscore component to use HighscoreScreen.");

            // Subscribed here and removed in UnloadContent so the handler does not outlive the
            // screen.
            hsc_.HighscoresChanged += hsc_HighscoresChanged;
            RebuildScores();

            // Four trophies unlock each tier: 0 to 3 trophies allow tier 0 only, 8 trophies allow
            // tiers 0 to 2.
            unlockedTier = GameManager.numTrophies/4;

            Audio.Audio.PlayTitleMusic();
            // Resets elapsed time after the slow loading work so the first Update does not see a
            // large time step.
            ScreenManager.Game.ResetElapsedTime();
            

        }
        void hsc_HighscoresChanged(HighscoreComponent sender, Highscore highestScore)
        {
            RebuildScores();
        }

        /// <summary>
        /// Refills highscores for the selected course; GetHighscores returns how many of the five
        /// slots it filled, and Draw pads the rest with dashes.
        /// </summary>
        void RebuildScores()
        {
            numhighscores = hsc_.GetHighscores(highscores, currentTier * 5 + currentCourse);


        }

        /// <summary>
        /// Releases what LoadContent set up: both event subscriptions, the preview course and the
        /// content manager.
        /// </summary>
        public override void UnloadContent()
        {
            SignedInGamer.SignedOut -= SignedInGamer_SignedOut;
            hsc_.HighscoresChanged -= hsc_HighscoresChanged;
            selectedCourse.Unload();
            selectedCourse = null;

            content.Unload();
        }







        /// <summary>
        /// Advances per-frame lobby animation: active players, grid scroll, tier fades, box sizes
        /// and the preview scroll.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Players are only updated while this screen has focus, and each is held at x position
            // 0 so it stays in place in its panel.
            if (IsActive)
            {
                for (int i = 0; i < 4; i++)
                {

                    Player p = GameManager.gamePlayers[i];

                    if (p.Active)
                    {
                        p.xPosition = 0;
                        p.Update(gameTime);
                    }

                }
            }

            // Moves 10% of the remaining distance each frame, so the grid slides quickly at first
            // and slows as the selected tier settles at y 360.
            tiersPos = Vector2.Lerp(tiersPos, gameTiers[currentTier].pos, 0.1f);


            // Each tier loses 0.05 alpha per frame; the current tier then gains 0.1 while below 1
            // and its neighbours gain 0.1 while below 0.5, so visible rows gain a net 0.05 per
            // frame and the rest fade out.
            for (int i = 0; i < 6; i++)
            {

                if (gameTiers[i].alpha > 0)
                { gameTiers[i].alpha -= 0.05f; }

                if (currentTier == i) { if (gameTiers[i].alpha < 1) { gameTiers[i].alpha += 0.1f; } }
                else if (currentTier == i - 1) { if (gameTiers[i].alpha < 0.5f) { gameTiers[i].alpha += 0.1f; } }
                else if (currentTier == i + 1) { if (gameTiers[i].alpha < 0.5f) { gameTiers[i].alpha += 0.1f; } }

                // The selected box grows by 0.1 per frame and all others shrink by 0.1; the clamp
                // then holds every box in 0.5..1.
                for (int j = 0; j < 5; j++) {

                    if (currentTier == i && currentCourse == j)
                    {
                        if (gameTiers[i].boxes[j].scale < 1) { gameTiers[i].boxes[j].scale += 0.1f; }
                    }
                    else
                    {
                        gameTiers[i].boxes[j].scale -= 0.1f;
                    }

                    // Clamping makes the selected box reach exactly 1, which Draw tests before it
                    // shows the preview.
                    gameTiers[i].boxes[j].scale = MathHelper.Clamp(gameTiers[i].boxes[j].scale , 0.5f, 1f);
                
                }

            }



            //Update the selected course preview
            if(selectedCourse != null)
            {
                // Places the 127x71 preview over the selected box; for column 2 this gives X = 443
                // + 150 - 6 = 587.
                courseViewport.X = 443+75*currentCourse - 6;
                // Same position formula Draw uses for the box, minus 34; once the scroll settles
                // tiersPos equals the tier's pos, so Y becomes 360 - 34 = 326.
                courseViewport.Y = (int)(new Vector2(500 + 75 * currentCourse, 360) - tiersPos + gameTiers[currentTier].pos).Y - 34;
                courseViewport.Width = 127;
                courseViewport.Height = 71;

                // Advances the preview scroll one unit per frame and wraps back to -100 when it
                // passes ten units per tile column, so a course whose Tiles upper bound in the
                // second dimension is 49 restarts after 490.
                coursePosition += 1;

                if (coursePosition > (selectedCourse.Tiles.GetUpperBound(1)) * 10)
                {
                    coursePosition = -100;
                }
                selectedCourse.Update(gameTime, coursePosition);
            }

        }









        /// <summary>
        /// Reads join and leave input from the other pads, then grid navigation, start and exit
        /// from the controlling player.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            //CHECK FOR PLAYER INPUT

            for (int i = 0; i < 4; i++)
            {

                // The controlling player cannot join or leave here; it exits through the menu
                // cancel path below.
                if (ControllingPlayer != (PlayerIndex)i)
                {

                    if (!GameManager.gamePlayers[i].Active)
                    {


                        // Reads the raw pad state, so holding Start joins an inactive slot on the
                        // first frame it is seen, but only when a profile is signed in on that
                        // pad.
                        if (GamePad.GetState((PlayerIndex)i).Buttons.Start == ButtonState.Pressed && Gamer.SignedInGamers[(PlayerIndex)i] != null)
                        {
                            GameManager.gamePlayers[i].Active = true;
                            Audio.Audio.PlayerJoin();

                        }
                    }
                    // Back or B from an active non-controlling player opens a leave confirmation
                    // owned by that player, whose index comes back to ConfirmLeaveGameBoxAccepted.
                    if (input.IsNewButtonPress(Buttons.Back, (PlayerIndex)i, out playerIndex) ||
                        input.IsNewButtonPress(Buttons.B, (PlayerIndex)i, out playerIndex))
                    {
                        if (GameManager.gamePlayers[i].Active)
                        {
                            MessageBoxScreen confirmLeaveGame = new MessageBoxScreen("Leave the Game?");

                            confirmLeaveGame.Accepted += ConfirmLeaveGameBoxAccepted;

                            ScreenManager.AddScreen(confirmLeaveGame, (PlayerIndex)i);
                        }
                    }

                }
            }


            //FOR KEYBOARD PLAYER

            if (input == null)
                throw new ArgumentNullException("input");
            
            



            // Moving up or down changes tier within 0..5 and left or right changes column within
            // 0..4; each move plays a sound, and the preview reloads only when the new tier is
            // unlocked.
            if (input.IsMenuUp(ControllingPlayer))
            {
                if(currentTier > 0)
                {
                    currentTier -= 1;
                    Audio.Audio.MenuHover();
                    if (currentTier <= unlockedTier)
                    {
                        LoadCourse();
                    }
                }
            }

            if (input.IsMenuDown(ControllingPlayer))
                {
                    if (currentTier < 5)
                    {
                        currentTier += 1;
                        Audio.Audio.MenuHover();
                        if (currentTier <= unlockedTier)
                        {
                            LoadCourse();
                        }
                    }
                }


            if (input.IsMenuRight(ControllingPlayer))
                {
                    if (currentCourse < 4)
                    {
                        currentCourse += 1;
                        Audio.Audio.MenuHover();
                        if (currentTier <= unlockedTier)
                        {
                            LoadCourse();
                        }
                    }
                }


            if (input.IsMenuLeft(ControllingPlayer))
                {
                    if (currentCourse > 0)
                    {
                        currentCourse -= 1;
                        Audio.Audio.MenuHover();
                        if (currentTier <= unlockedTier)
                        {
                            LoadCourse();
                        }
                    }
                }



            // Start is ignored on a locked tier; on an unlocked one the music stops, high score
            // handling is switched off and gameplay loads for course tier * 5 + column.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                if (currentTier <= unlockedTier)
                {
                    Audio.Audio.MenuSelect();
                    Audio.Audio.StopTitleMusic();

                    HighscoreComponent.Global.Enabled = false;
                    LoadingScreen.Load(ScreenManager, false, ControllingPlayer, new GameplayScreen(currentTier * 5 + currentCourse));
                    // Recorded so the next LoadContent of the lobby restores this selection.
                    GameManager.LastCoursePlayed = currentTier * 5 + currentCourse;
                }
            }

            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {


                MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Exit to Main Menu?");

                confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

                ScreenManager.AddScreen(confirmExitMessageBox, ControllingPlayer);

            }
        }




        /// <summary>
        /// Confirmed exit sends the game back to the title screen.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, ControllingPlayer, new TitleScreen());
        }


        /// <summary>
        /// Confirmed leave frees the player's slot and clears its avatar and win count, matching
        /// what a sign-out does.
        /// </summary>
        void ConfirmLeaveGameBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            Audio.Audio.PlayerLeave();
            GameManager.gamePlayers[(int)e.PlayerIndex].Active = false;

            GameManager.gamePlayers[(int)e.PlayerIndex].avatarRenderer = null;

            GameManager.gamePlayers[(int)e.PlayerIndex].numWins = 0;
        }

        /// <summary>
        /// Swaps the preview to the selected course and restarts its scroll; only called for
        /// unlocked tiers.
        /// </summary>
        void LoadCourse()
        {


            // The course camera is set before the new Course is built, in case its constructor
            // reads GameManager's View or Projection.
            GameManager.cameraPosition = new Vector3(0.0f, 20.0f, 20.0f);
            GameManager.View = Matrix.CreateLookAt(GameManager.cameraPosition, new Vector3(0, 0, -10000), Vector3.Up);
            GameManager.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(80.0f),
                ((float)ScreenManager.GraphicsDevice.Viewport.Width) /
                ScreenManager.GraphicsDevice.Viewport.Height, 1.0f, 10000.0f);

            selectedCourse.Unload();
            selectedCourse = new Course(currentTier * 5 + currentCourse, ScreenManager.GraphicsDevice);
            coursePosition = -100;
            // The best times table follows the selection, so it is refilled for the new course.
            RebuildScores();

            // Skips the load time so the next Update does not receive a large time step.
            ScreenManager.Game.ResetElapsedTime();
        }


        /// <summary>
        /// Draws the lobby in layers: backdrop and panels, per-player 3D views, the course grid,
        /// the live preview, the selected box's label and trophy, then the best times and points
        /// tables.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            //--------DRAW THE GRAPHICS AREA

            Viewport originalViewport = ScreenManager.GraphicsDevice.Viewport;

            ScreenManager.SpriteBatch.Begin();

            // The background, horizon and platforms use the theme of the selected course, so the
            // backdrop changes as the selection moves.
            ScreenManager.SpriteBatch.Draw(GameContent.gameThemes[selectedCourse.themeNum].Background, Vector2.Zero, Color.White);
            ScreenManager.SpriteBatch.Draw(GameContent.gameThemes[selectedCourse.themeNum].Horizon, Vector2.Zero, Color.White);
            

            ScreenManager.SpriteBatch.Draw(GameContent.gameThemes[selectedCourse.themeNum].Platform, new Vector2(100, 290), Color.White);
            ScreenManager.SpriteBatch.Draw(GameContent.gameThemes[selectedCourse.themeNum].Platform, new Vector2(100, 600), Color.White);


            ScreenManager.SpriteBatch.Draw(GameContent.lobbyCourseSelectBG, new Vector2(460, 260), Color.White);
            ScreenManager.SpriteBatch.Draw(GameContent.lobbyBestTimesBG, new Vector2(460, 485), Color.White);


            ScreenManager.SpriteBatch.Draw(GameContent.lobbyBestTimesType, new Vector2(450, 460), Color.White);
            ScreenManager.SpriteBatch.Draw(GameContent.lobbyLevelSelectType, new Vector2(450, 236), Color.White);

            // The points panel appears only when more than one player is active.
            if (GameManager.CountActivePlayers() > 1)
            {
                ScreenManager.SpriteBatch.Draw(GameContent.lobbyScoresBG, new Vector2(460, 92), Color.White);
                ScreenManager.SpriteBatch.Draw(GameContent.lobbyScoresType, new Vector2(450, 67), Color.White);
            }



            ScreenManager.SpriteBatch.End();


            // SpriteBatch changes device state, so opaque blending, back-face culling and depth
            // testing are restored before drawing 3D models.
            ScreenManager.GraphicsDevice.BlendState = BlendState.Opaque;
            ScreenManager.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            ScreenManager.GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            // Turn on wrap sampling, so the voxels will repeat as the terrain extends into the distance.
            ScreenManager.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;   



            // Camera for the player panels, matching the one SetupViewports gives the shadow
            // effect, with a fixed 1.5 aspect ratio equal to 540 / 360.
            GameManager.cameraPosition = new Vector3(0.0f, 10.0f, 10.0f);
            GameManager.View = Matrix.CreateLookAt(GameManager.cameraPosition, new Vector3(0, 0, -100), Vector3.Up);
            GameManager.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(80.0f), 1.5f, 1.0f, 10000.0f);



            // Each slot draws into its own viewport: an active player gets a shadow, model and
            // prompt text, an empty slot gets a message to sign in or press start.
            for (int i = 0; i < 4; i++)
            {
                ScreenManager.GraphicsDevice.Viewport = viewPorts[i];

                if (GameManager.gamePlayers[i].Active)
                {
                    DrawShadow(i);




                    // Every active model is given the same fixed rotation of 3.1 before drawing.
                    GameManager.gamePlayers[i].rot = 3.1f;
                    GameManager.gamePlayers[i].Draw(gameTime, ScreenManager.GraphicsDevice, GameManager.View);

                    ScreenManager.SpriteBatch.Begin();
                    // The controlling player's prompt lists the lobby actions; other players only
                    // see how to leave.
                    if (ControllingPlayer == GameManager.gamePlayers[i].playerIndex)
                    {
                        ScreenManager.SpriteBatch.Draw(GameContent.lobbyPrompt1, new Vector2(170, 267), Color.White);
                        DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font1, "Select level", new Vector2(220, 280), false, Color.Black, Color.White, 1);
                        DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font1, "Start Game", new Vector2(220, 310), false, Color.Black, Color.White, 1);
                        DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font1, "Exit to menu", new Vector2(220, 340), false, Color.Black, Color.White, 1);
                    }
                    else
                    {
                        ScreenManager.SpriteBatch.Draw(GameContent.lobbyPrompt2, new Vector2(170, 305), Color.White);
                        DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font1, "Leave Game", new Vector2(220, 310), false, Color.Black, Color.White, 1);
                    }

                    ScreenManager.SpriteBatch.End();
                }

                else
                {
                    ScreenManager.SpriteBatch.Begin();
                    if (Gamer.SignedInGamers[(PlayerIndex)i] != null)
                    {

                        DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font3, "Press start", new Vector2(viewPorts[i].Width / 2, viewPorts[i].Height / 2), true, Color.Black, Color.White, 1);
                    }
                    else
                    {
                        DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font3, "Sign in", new Vector2(viewPorts[i].Width / 2, viewPorts[i].Height / 2), true, Color.Black, Color.White, 1);
                    }
                    ScreenManager.SpriteBatch.End();
                }
            }
            // Restores the full-screen viewport before the grid, which is drawn in screen
            // coordinates.
            ScreenManager.GraphicsDevice.Viewport = originalViewport;



            // Reused for each trophy lookup below; values 1, 2 and 3 pick bronze, silver and gold.
            Texture2D TROPHY = null;


            ScreenManager.SpriteBatch.Begin();
            // Draws the six tiers at their tier offset minus tiersPos, with each tier's alpha and
            // each box's scale.
            for (int i = 0; i < 6 ; i++)
            {
                for(int j = 0; j < 5; j++)
                {
                    // The selected box is skipped here and drawn after the loop so it sits on top
                    // of its neighbours.
                    if (i != currentTier || j != currentCourse)
                    {
                        ScreenManager.SpriteBatch.Draw(GameContent.CourseBorder, new Vector2(500 + 75*j, 360) - tiersPos + gameTiers[i].pos, null, Color.White * gameTiers[i].alpha, 0, new Vector2(GameContent.CourseBorder.Width / 2, GameContent.CourseBorder.Height / 2), gameTiers[i].boxes[j].scale, SpriteEffects.None, 1);
                    }

                    if (GameManager.courseTrophies[i * 5 + j] > 0)
                    {
                        switch (GameManager.courseTrophies[i * 5 + j])
                        {
                            case 1:
                                TROPHY = GameContent.trophyBronzeS;
                                break;
                            case 2:
                                TROPHY = GameContent.trophySilverS;
                                break;
                            case 3:
                                TROPHY = GameContent.trophyGoldS;
                                break;
                        }


                        // The trophy sits at the box's lower left, and its offset shrinks with the
                        // box: at scale 0.5 it is (-27.5, 12.5).
                        Vector2 off = new Vector2(-55, 25) * gameTiers[i].boxes[j].scale;

                        ScreenManager.SpriteBatch.Draw(TROPHY, new Vector2(501 + 75 * j, 360) - tiersPos + gameTiers[i].pos + off, null, Color.White * gameTiers[i].alpha, 0, new Vector2(TROPHY.Width / 2, TROPHY.Height / 2), gameTiers[i].boxes[j].scale, SpriteEffects.None, 0);

                    }

                    // Locked boxes show a padlock in place of their label; the selected box's
                    // label is drawn later, after the preview.
                    if (i > unlockedTier)
                    {
                        ScreenManager.SpriteBatch.Draw(GameContent.Padlock, new Vector2(501 + 75 * j, 360) - tiersPos + gameTiers[i].pos, null, Color.White * gameTiers[i].alpha, 0, new Vector2(GameContent.Padlock.Width / 2, GameContent.Padlock.Height / 2), gameTiers[i].boxes[j].scale, SpriteEffects.None, 0);

                    }
                    else if ((j != currentCourse || i != currentTier))
                    {
                        DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font2, (i + 1) + "-" + (j + 1), new Vector2(502 + 75 * j, 361) - tiersPos + gameTiers[i].pos, true, Color.Black * gameTiers[i].alpha, Color.White * gameTiers[i].alpha, 1);
                    }

       
                }

                //draw hud stuff

                if (i > unlockedTier)
                {
                    // Locked tiers show a trophy icon with the number still needed: tier i unlocks
                    // at 4 * i trophies, so with 6 trophies tier 2 shows 2.
                    ScreenManager.SpriteBatch.Draw(GameContent.trophyBronzeS, new Vector2(460,360) - tiersPos + gameTiers[i].pos, null, Color.White * gameTiers[i].alpha, 0, new Vector2(GameContent.trophyBronzeS.Width / 2, GameContent.trophyBronzeS.Height / 2), 1, SpriteEffects.None, 1); //Small bronze trophy

                    DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font1, (i * 4 - GameManager.numTrophies).ToString(), new Vector2(460, 380) - tiersPos + gameTiers[i].pos, true, Color.Black * gameTiers[i].alpha, Color.White * gameTiers[i].alpha, 1);
                
                }

            }



            // The selected box goes last, at layer depth 0, so it covers the others.
            ScreenManager.SpriteBatch.Draw(GameContent.CourseBorder, new Vector2(500 + 75 * currentCourse, 360) - tiersPos + gameTiers[currentTier].pos, null, Color.White * gameTiers[currentTier].alpha, 0, new Vector2(GameContent.CourseBorder.Width / 2, GameContent.CourseBorder.Height / 2), gameTiers[currentTier].boxes[currentCourse].scale, SpriteEffects.None, 0);


            ScreenManager.SpriteBatch.End();

            // The preview only appears once the selected box has fully grown and its tier is
            // unlocked.
            if (gameTiers[currentTier].boxes[currentCourse].scale == 1 && currentTier <= unlockedTier)
            {
                // Preview drawing is confined to courseViewport, so the rectangles below fill just
                // that area.
                ScreenManager.GraphicsDevice.Viewport = courseViewport;

                ScreenManager.SpriteBatch.Begin();


                ScreenManager.SpriteBatch.Draw(GameContent.gameThemes[selectedCourse.themeNum].Background, new Rectangle(0 , 0, courseViewport.Width, courseViewport.Height), null, Color.White);
                ScreenManager.SpriteBatch.Draw(GameContent.gameThemes[selectedCourse.themeNum].Horizon, new Rectangle(0 , 0, courseViewport.Width, courseViewport.Height), null, Color.White);
                ScreenManager.SpriteBatch.End();



                ScreenManager.GraphicsDevice.BlendState = BlendState.Opaque;
                GameManager.cameraPosition = new Vector3(0.0f, 20.0f, 20.0f);
                GameManager.View = Matrix.CreateLookAt(GameManager.cameraPosition, new Vector3(0, 0, -10000), Vector3.Up);
                // Viewport now returns courseViewport, so the aspect ratio here is 127 / 71.
                GameManager.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(80.0f),
                    ((float)ScreenManager.GraphicsDevice.Viewport.Width) /
                    ScreenManager.GraphicsDevice.Viewport.Height, 1.0f, 10000.0f);

                selectedCourse.Draw(gameTime, ScreenManager.SpriteBatch, ScreenManager.GraphicsDevice, coursePosition, GameManager.View, GameManager.Projection);
                ScreenManager.GraphicsDevice.Viewport = originalViewport;
            }

            // The label or padlock and the trophy of the selected box are drawn after the preview
            // so they stay visible on top of it.
            ScreenManager.SpriteBatch.Begin();

            if (currentTier <= unlockedTier)
            {
                // The label moves toward the top right as the box grows: at scale 1 it is 40
                // pixels right and 20 up.
                Vector2 off = new Vector2(40, -20) * gameTiers[currentTier].boxes[currentCourse].scale;
                DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font2, (currentTier + 1) + "-" + (currentCourse + 1), new Vector2(501 + 75 * currentCourse, 358) - tiersPos + gameTiers[currentTier].pos + off, true, Color.Black, Color.White, 1);
            }
            else
            {
                ScreenManager.SpriteBatch.Draw(GameContent.Padlock, new Vector2(501 + 75 * currentCourse, 360) - tiersPos + gameTiers[currentTier].pos, null, Color.White * gameTiers[currentTier].alpha, 0, new Vector2(GameContent.Padlock.Width / 2, GameContent.Padlock.Height / 2), gameTiers[currentTier].boxes[currentCourse].scale, SpriteEffects.None, 0);
            
            }

            //trophy

            if (GameManager.courseTrophies[currentTier * 5 + currentCourse] > 0)
            {
                switch (GameManager.courseTrophies[currentTier * 5 + currentCourse])
                {
                    case 1:
                        TROPHY = GameContent.trophyBronzeS;
                        break;
                    case 2:
                        TROPHY = GameContent.trophySilverS;
                        break;
                    case 3:
                        TROPHY = GameContent.trophyGoldS;
                        break;
                }


                Vector2 off = new Vector2(-55, 25) * gameTiers[currentTier].boxes[currentCourse].scale;

                ScreenManager.SpriteBatch.Draw(TROPHY, new Vector2(501 + 75 * currentCourse, 360) - tiersPos + gameTiers[currentTier].pos + off, null, Color.White * gameTiers[currentTier].alpha, 0, new Vector2(TROPHY.Width / 2, TROPHY.Height / 2), gameTiers[currentTier].boxes[currentCourse].scale, SpriteEffects.None, 0);

            }

            //End trophy

            ScreenManager.SpriteBatch.End();



            // Best times are only shown for unlocked tiers.
            if(currentTier <= unlockedTier) {

                ScreenManager.SpriteBatch.Begin();

                Vector2 bestPos = new Vector2(470, 505);


                DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font2, "Gamer", bestPos, false, Color.Black, Color.Red, 1);
                DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font2, "Time", bestPos + new Vector2(250, 0), false, Color.Black, Color.Red, 1);
                bestPos.Y += 20;




                // Valid entries first, each with its time to three decimals, then dashed rows so
                // the table always has five rows.
                for (int i = 0; i < numhighscores; i++)
                {

                    DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font2, highscores[i].Gamer, bestPos, false, Color.Black, Color.White, 1);
                    DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font2, highscores[i].Score.ToString("0.000"), bestPos + new Vector2(250, 0), false, Color.Black, Color.White, 1);
                    bestPos.Y += 20;

                }
                for (int i = 0; i < 5 - numhighscores; i++)
                {
                    DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font2, "---", bestPos, false, Color.Black, Color.White, 1);
                    DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font2, "---", bestPos + new Vector2(250, 0), false, Color.Black, Color.White, 1);
                    bestPos.Y += 20;

                }

                ScreenManager.SpriteBatch.End();
            }


            // Points table, only when more than one player is active.
            if (GameManager.CountActivePlayers() > 1)
            {
                ScreenManager.SpriteBatch.Begin();

                Vector2 winsPos = new Vector2(470, 114);

                DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font2, "Gamer", winsPos, false, Color.Black, Color.Red, 1);
                DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font2, "Points", winsPos + new Vector2(270, 0), false, Color.Black, Color.Red, 1);
                winsPos.Y += 20;


                // Sorts player indices in place with three bubble passes: a pair swaps when the
                // left player has fewer wins or is inactive, which moves inactive players toward
                // the end and ranks the rest by wins, highest first.
                int[] p = new int[4] { 0, 1, 2, 3 };
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        if (GameManager.gamePlayers[p[j]].numWins < GameManager.gamePlayers[p[j + 1]].numWins || GameManager.gamePlayers[p[j]].Active == false)
                        {


                            int s = p[j];       //Just reorganize the player array p
                            p[j] = p[j + 1];
                            p[j + 1] = s;
            
                        }

                    }
                }


                // Shows as many rows as there are active players, naming each by gamertag when
                // signed in, otherwise as Player 1 to 4.
                for (int i = 0; i < GameManager.CountActivePlayers(); i++)
                {

                    

                    if (Gamer.SignedInGamers[GameManager.gamePlayers[p[i]].playerIndex] != null)
                    {
                        DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font2, Gamer.SignedInGamers[GameManager.gamePlayers[p[i]].playerIndex].Gamertag, winsPos, false, Color.Black, Color.White, 1);
                    }
                    else
                    {
                        DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font2, "Player " + (p[i]+1), winsPos, false, Color.Black, Color.White, 1);
                    }


                    // The win count ends 360 pixels from the row start, so numbers line up on the
                    // right whatever their width.
                    DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font2, GameManager.gamePlayers[p[i]].numWins.ToString(), winsPos + new Vector2(360-GameContent.Font2.MeasureString(GameManager.gamePlayers[p[i]].numWins.ToString()).X, 0), false, Color.Black, Color.White, 1);
                
                    winsPos.Y += 20;
                }





                // The two panel headings are drawn again after the points rows.
                ScreenManager.SpriteBatch.Draw(GameContent.lobbyBestTimesType, new Vector2(450, 460), Color.White);
                ScreenManager.SpriteBatch.Draw(GameContent.lobbyLevelSelectType, new Vector2(450, 236), Color.White);


                ScreenManager.SpriteBatch.End();
            }


            // While the screen is fading in or out, the back buffer is darkened by the amount of
            // the transition.
            if (TransitionPosition > 0)
            {
                ScreenManager.FadeBackBufferToBlack(255-TransitionAlpha);
            }





        }

        /// <summary>
        /// Draws outlined text: four copies offset one pixel diagonally in the outline colour, then
        /// the text in the fill colour on top.
        /// </summary>
        private void DrawStrokedFont(SpriteBatch sb, SpriteFont sf, string text, Vector2 pos, bool centered, Color bcol, Color fcol, float scale)
        {
            // When centered, the origin is half the measured text size, so pos marks the text's
            // centre; otherwise pos is its top left.
            sb.DrawString(sf, text, pos + new Vector2(-1, -1), bcol, 0, centered == true ? new Vector2(sf.MeasureString(text).X / 2, sf.MeasureString(text).Y / 2) : Vector2.Zero, scale, SpriteEffects.None, 0);
            sb.DrawString(sf, text, pos + new Vector2(1, -1), bcol, 0, centered == true ? new Vector2(sf.MeasureString(text).X/2, sf.MeasureString(text).Y/2) : Vector2.Zero, scale, SpriteEffects.None, 0);
            sb.DrawString(sf, text, pos + new Vector2(-1, 1), bcol, 0, centered == true ? new Vector2(sf.MeasureString(text).X / 2, sf.MeasureString(text).Y / 2) : Vector2.Zero, scale, SpriteEffects.None, 0);
            sb.DrawString(sf, text, pos + new Vector2(1, 1), bcol, 0, centered == true ? new Vector2(sf.MeasureString(text).X / 2, sf.MeasureString(text).Y / 2) : Vector2.Zero, scale, SpriteEffects.None, 0);

            sb.DrawString(sf, text, pos, fcol, 0, centered == true ? new Vector2(sf.MeasureString(text).X / 2, sf.MeasureString(text).Y / 2) : Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        




        /// <summary>
        /// Draws the textured shadow quad under player i's model in that player's current viewport.
        /// </summary>
        private void DrawShadow(int i)
        {


            // Placed at the player's x position and a height of 5.1, and resized from the player's
            // shadowSize before drawing.
            shadowQuad.Origin = new Vector3(GameManager.gamePlayers[i].xPosition, 5.1f, 0);
            shadowQuad.update(GameManager.gamePlayers[i].shadowSize, GameManager.gamePlayers[i].shadowSize);

            // Alpha blending lets the shadow texture's transparent parts show the scene behind.
            ScreenManager.GraphicsDevice.BlendState = BlendState.AlphaBlend;
            quadEffect.Texture = GameContent.textureShadow;
            foreach (EffectPass pass in quadEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // The quad is drawn from its own 4 vertices and 6 indices as 2 triangles, once per
                // effect pass.
                ScreenManager.GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionNormalTexture>(PrimitiveType.TriangleList, shadowQuad.Vertices, 0, 4, shadowQuad.Indexes, 0, 2);
            }

        }


        /// <summary>
        /// Lays out four 540x360 panels on a 1280-wide screen, then sets the panel camera that
        /// quadEffect copies in LoadContent.
        /// </summary>
        void SetupViewports()
        {
            GameManager.cameraPosition = new Vector3(0.0f, 10.0f, 10.0f);

            viewPorts[0] = new Viewport();
            viewPorts[0].X = 0;
            viewPorts[0].Y = 50;
            viewPorts[0].Width = 540;
            viewPorts[0].Height = 360;
            viewPorts[0].MinDepth = 0.0f;
            viewPorts[0].MaxDepth = 1.0f;

            viewPorts[1] = new Viewport();
            // The right-hand panels start at 1280 - 540 = 740, so they end at the screen's right
            // edge.
            viewPorts[1].X = 1280-540;
            viewPorts[1].Y = 50;
            viewPorts[1].Width = 540;
            viewPorts[1].Height = 360;
            viewPorts[1].MinDepth = 0.0f;
            viewPorts[1].MaxDepth = 1.0f;


            viewPorts[2] = new Viewport();
            viewPorts[2].X = 0;
            // The lower panels start at y 360, so their top 50 pixels overlap the bottom of the
            // upper panels, which start at y 50.
            viewPorts[2].Y = 360;
            viewPorts[2].Width = 540;
            viewPorts[2].Height = 360;
            viewPorts[2].MinDepth = 0.0f;
            viewPorts[2].MaxDepth = 1.0f;


            viewPorts[3] = new Viewport();
            viewPorts[3].X = 1280 - 540;
            viewPorts[3].Y = 360;
            viewPorts[3].Width = 540;
            viewPorts[3].Height = 360;
            viewPorts[3].MinDepth = 0.0f;
            viewPorts[3].MaxDepth = 1.0f;

            // Same camera Draw uses for the player panels, with an aspect ratio of 1.5 to match
            // the 540x360 panels.
            GameManager.View = Matrix.CreateLookAt(GameManager.cameraPosition, new Vector3(0, 0, -100), Vector3.Up);
            GameManager.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(80.0f), 1.5f, 1.0f, 10000.0f);
        }
    }

}
