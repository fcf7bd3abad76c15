/*
 * Runs one race for up to four local players, each on their own copy of the same course.
 * LoadContent resets the players held in GameManager, lays out the viewports and camera, builds
 * one Course per slot, and spawns drifting background sprites for the theme of slot 0. Update runs
 * a five-second start countdown with beeps, then advances the shared course timer and each active
 * player and course. Once no active player is still running, it plays finish music and after five
 * more seconds loads the lobby. Draw renders every active player's view and then a full-screen
 * countdown overlay. UnloadContent records scores and win counts before releasing the courses.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Run.Audio;

namespace Run
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    internal class GameplayScreen : GameScreen
    {
        private ContentManager content;
        /// <summary>
        /// Draws the shadow quad with the shadow texture. Its View and Projection are copied from
        /// GameManager once in LoadContent, after SetupViewports has set them.
        /// </summary>
        private BasicEffect quadEffect;
        private VertexDeclaration quadVertexDecl;
        
        /// <summary>
        /// Depth-tested state set again before every course draw, because the SpriteBatch passes in
        /// DrawTheme and DrawHud change the device's depth state between 3D draws.
        /// </summary>
        private DepthStencilState dss;

        /// <summary>
        /// Filled by SetupViewports. The two-player layout uses slots 0 and 1 in drawing order, and
        /// the layout for three or more players uses the slot that matches the player index.
        /// </summary>
        private Viewport[] viewPorts = new Viewport[4];

        /// <summary>
        /// A single quad reused for every player's shadow; DrawShadow rewrites its origin and size
        /// before each draw.
        /// </summary>
        private Quad shadowQuad = new Quad(Vector3.Zero, Vector3.Up, Vector3.Backward, 10, 10);
        /// <summary>
        /// Remaining start countdown, cut by elapsed time only while the state is CountDown. The
        /// race starts once 700 ms or less remain, so its Seconds value stays at 0 afterwards, and
        /// DrawCountdown relies on that.
        /// </summary>
        private TimeSpan startCountdown = TimeSpan.FromSeconds(5);
        private TimeSpan oldCountdown = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Starts running down only after every active player has finished; when it reaches zero
        /// the lobby is loaded.
        /// </summary>
        private TimeSpan finishedCountdown = TimeSpan.FromSeconds(5);

        private int courseNum;

        /// <summary>
        /// Background sprites drawn by DrawTheme between the background and horizon layers; their
        /// number comes from the theme of course slot 0.
        /// </summary>
        private Moveable[] moveables;

        /// <summary>
        /// Per-player fade and zoom of the placing and trophy images, each raised by 0.05 per HUD
        /// draw after that player finishes, so about 20 draws take them to full size and opacity.
        /// </summary>
        private float[] trophyZoom = new float[4] { 0, 0, 0, 0 };
        private float[] trophyAlpha = new float[4] { 0, 0, 0, 0 };

        /// <summary>
        /// Per-player state for the small bronze, silver and gold timer icons. Once the running
        /// time passes an icon's trophy time, its alpha falls by 0.01 and its Y offset grows by 1
        /// on each HUD draw, with the offset stopping at 100, so the icon slides down and fades.
        /// </summary>
        private float[] timerTrophyBAlpha = new float[4] { 1, 1, 1, 1 };
        private int[] timerTrophyBY = new int[4] { 0, 0, 0, 0 };
        private float[] timerTrophySAlpha = new float[4] { 1, 1, 1, 1 };
        private int[] timerTrophySY = new int[4] { 0, 0, 0, 0 };
        private float[] timerTrophyGAlpha = new float[4] { 1, 1, 1, 1 };
        private int[] timerTrophyGY = new int[4] { 0, 0, 0, 0 };

        /// <summary>
        /// Zoom and alpha for the four countdown frames, indexed by DrawCountdown's loop variable;
        /// Retry replaces the whole object to replay the animation.
        /// </summary>
        private GoCount goCount = new GoCount();
        private class GoCount
        {
            /// <summary>
            /// Zoom starts at 0 and grows to 1; alpha starts at 1 and only starts falling once zoom
            /// has reached exactly 1.
            /// </summary>
            public float[] Zoom = new float[4] { 0, 0, 0, 0 };
            public float[] Alpha = new float[4] { 1, 1, 1, 1 };
        }

        /// <summary>
        /// Horizontal drift added to every moveable each update. It is changed only while course
        /// slot 0 uses theme number 2, and stays zero otherwise.
        /// </summary>
        private Vector2 snowWind = Vector2.Zero;

        /// <summary>
        /// Replaced in the constructor by the current culture's decimal separator, and drawn
        /// between the seconds and milliseconds of the HUD timer.
        /// </summary>
        private string dot = ".";
        /// <summary>
        /// Text buffers rewritten on every HUD draw with the whole seconds and the zero-padded
        /// milliseconds.
        /// </summary>
        private string timesecs = "";
        private string timemsecs = "";

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen(int course)
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            courseNum = course;

            // Using the culture's separator means the timer reads, for example, 12,345 under a
            // culture that uses a comma.
            dot = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            

            // The handler is hooked on a static event; UnloadContent unhooks it when the screen
            // closes.
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
        }

        /// <summary>
        /// Handles a gamer signing out mid-race. It clears that player's slot, found by casting the
        /// gamer's PlayerIndex, stops all music, and then leaves the race. If the controlling
        /// player signed out, high scores are switched off and the title screen loads; otherwise
        /// the lobby loads for the controlling player.
        /// </summary>
        void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            GameManager.gamePlayers[(int)e.Gamer.PlayerIndex].Active = false;
            GameManager.gamePlayers[(int)e.Gamer.PlayerIndex].avatarRenderer = null;
            GameManager.gamePlayers[(int)e.Gamer.PlayerIndex].numWins = 0;

            // Theme cues 0 through 4 are all stopped, whichever one is playing, so every theme's
            // music is silenced.
            Audio.Audio.StopThemeMusic(0, AudioStopOptions.AsAuthored);
            Audio.Audio.StopThemeMusic(1, AudioStopOptions.AsAuthored);
            Audio.Audio.StopThemeMusic(2, AudioStopOptions.AsAuthored);
            Audio.Audio.StopThemeMusic(3, AudioStopOptions.AsAuthored);
            Audio.Audio.StopThemeMusic(4, AudioStopOptions.AsAuthored);

            Audio.Audio.StopFinishMusic();

            // ControllingPlayer is nullable; an equality test against a null value is simply
            // false, so that case takes the lobby branch.
            if (e.Gamer.PlayerIndex == ControllingPlayer)
            {
                HighscoreComponent.Global.Enabled = false;
                HighscoreComponent.Global.storage_ = null;
                LoadingScreen.Load(ScreenManager, false, null, new TitleScreen());
            }
            else
                LoadingScreen.Load(ScreenManager, false, ControllingPlayer, new LobbyScreen());
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // All four slots are reset and given the same base speed, active or not, so a player
            // who joins later starts from clean state.
            GameManager.gamePlayers[0].Reset();
            GameManager.gamePlayers[1].Reset();
            GameManager.gamePlayers[2].Reset();
            GameManager.gamePlayers[3].Reset();
            GameManager.gamePlayers[0].courseBaseSpeed = 1.2f;
            GameManager.gamePlayers[1].courseBaseSpeed = 1.2f;
            GameManager.gamePlayers[2].courseBaseSpeed = 1.2f;
            GameManager.gamePlayers[3].courseBaseSpeed = 1.2f;

            // Must run before quadEffect is built, because it sets the GameManager View and
            // Projection that the effect copies below.
            SetupViewports();

            // Each slot gets its own Course built from the same course number, so every player's
            // course advances on its own through Update. Slot 0's theme number also drives the
            // moveables, music and wind.
            GameManager.gameCourses[0] = new Course(courseNum, ScreenManager.GraphicsDevice);
            GameManager.gameCourses[1] = new Course(courseNum, ScreenManager.GraphicsDevice);
            GameManager.gameCourses[2] = new Course(courseNum, ScreenManager.GraphicsDevice);
            GameManager.gameCourses[3] = new Course(courseNum, ScreenManager.GraphicsDevice);

            GameManager.gameState = GameState.CountDown;

            GameManager.courseTime = TimeSpan.FromSeconds(0);

            quadEffect = new BasicEffect(ScreenManager.GraphicsDevice);
            quadEffect.World = Matrix.Identity;
            quadEffect.View = GameManager.View;
            quadEffect.Projection = GameManager.Projection;
            quadEffect.TextureEnabled = true;

            // The array length is the theme's moveable count; a count of zero leaves the moveable
            // loops in Update and DrawTheme doing nothing.
            moveables = new Moveable[GameContent.gameThemes[GameManager.gameCourses[0].themeNum].NumMoveables];
            for (int i = 0; i <= moveables.GetUpperBound(0); i++)
            {
                moveables[i] = new Moveable();
                // The spawn range passes the rectangle's X with its Width, and its Y with its
                // Height, to RandomBetween. RespawnMoveable uses Right and Bottom instead.
                moveables[i].Position.X = GameManager.RandomBetween(GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableSpawnRect.X, GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableSpawnRect.Width);
                moveables[i].Position.Y = GameManager.RandomBetween(GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableSpawnRect.Y, GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableSpawnRect.Height);
                moveables[i].Speed.X = GameManager.RandomBetween(GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableXSpeedClamp.X, GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableXSpeedClamp.Y);
                moveables[i].Speed.Y = GameManager.RandomBetween(GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableYSpeedClamp.X, GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableYSpeedClamp.Y);
            }
            

            Audio.Audio.PlayThemeMusic(GameManager.gameCourses[0].themeNum);

            dss = new DepthStencilState() { DepthBufferEnable = true };
            
            // Forces a collection after all the loading above, before play begins.
            GC.Collect();

            // Without this, the time spent loading would show up as elapsed time in the first
            // Update and eat into the countdown.
            ScreenManager.Game.ResetElapsedTime();
        }

        /// <summary>
        /// Called from Update when a moveable enters the theme's kill rectangle. It places the
        /// moveable at a random point between the respawn rectangle's edges and gives it a new
        /// speed within the theme's X and Y speed ranges.
        /// </summary>
        public void RespawnMoveable(int i)
        {
            moveables[i].Position.X = GameManager.RandomBetween(GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableRespawnRect.X, GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableRespawnRect.Right);
            moveables[i].Position.Y = GameManager.RandomBetween(GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableRespawnRect.Y, GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableRespawnRect.Bottom);
            moveables[i].Speed.X = GameManager.RandomBetween(GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableXSpeedClamp.X, GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableXSpeedClamp.Y);
            moveables[i].Speed.Y = GameManager.RandomBetween(GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableYSpeedClamp.X, GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableYSpeedClamp.Y);
        }

        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            // Detaching first stops the static SignedOut event from keeping this closed screen
            // alive or calling into it later.
            SignedInGamer.SignedOut -= SignedInGamer_SignedOut;

            // Scores and win counts are recorded from the players' final finish times and
            // positions before anything is released.
            SetHighScores();

            // All four course slots are unloaded and cleared, since LoadContent always fills all
            // four.
            for (int i = 0; i < 4; i++)
            {
                GameManager.gameCourses[i].Unload();
                GameManager.gameCourses[i] = null;
            }

            // Clears each sprite and then the array; any later Update or Draw that touches
            // moveables would fail after this.
            for (int i = 0; i <= moveables.GetUpperBound(0); i++)
            {
                moveables[i] = null;
            }
            moveables = null;
        }


        #endregion



        #region Update and Draw

        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the screen will only update and process input when it is active.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Nothing below runs while another screen, such as the pause menu, has focus, so the
            // countdown and course timer freeze too.
            if (IsActive)
            {
                // Retry puts the run back to its starting state without reloading courses.
                if (GameManager.retrySelected)
                {
                    GameManager.retrySelected = false;
                    for (int i = 0; i < 4; i++)
                    {
                        GameManager.gamePlayers[i].Reset();
                    }
                    GameManager.gameState = GameState.CountDown;
                    // The countdowns, course time and every per-player HUD animation are put back
                    // to their first values so the next run replays from the start. The moveables
                    // keep their current positions.
                    startCountdown = TimeSpan.FromSeconds(5);
                    finishedCountdown = TimeSpan.FromSeconds(5);
                    GameManager.courseTime = TimeSpan.FromSeconds(0);
                    goCount = new GoCount();
                    trophyZoom = new float[4] { 0, 0, 0, 0 };
                    trophyAlpha = new float[4] { 0, 0, 0, 0 };
                    timerTrophyBAlpha = new float[4] { 1, 1, 1, 1 };
                    timerTrophyBY = new int[4] { 0, 0, 0, 0 };
                    timerTrophySAlpha = new float[4] { 1, 1, 1, 1 };
                    timerTrophySY = new int[4] { 0, 0, 0, 0 };
                    timerTrophyGAlpha = new float[4] { 1, 1, 1, 1 };
                    timerTrophyGY = new int[4] { 0, 0, 0, 0 };
                }

                // Set when a player leaves, so the viewport layout and camera are rebuilt for the
                // new player count.
                if (GameManager.someoneLeft)
                {
                    GameManager.someoneLeft = false;
                    SetupViewports();                    
                }

                // Each active player moves first, then their course is updated with that player's
                // new course position; inactive slots are skipped entirely.
                for (int i = 0; i < 4; i++)
                {
                    Player p = GameManager.gamePlayers[i];
                    if (p.Active)
                    {
                        p.Update(gameTime);                        
                        GameManager.gameCourses[i].Update(gameTime, p.coursePosition);
                    }
                }

                if (GameManager.gameState == GameState.CountDown)
                {
                    startCountdown = startCountdown.Subtract(gameTime.ElapsedGameTime);

                    // Each beep plays while the remaining time is inside a 20 ms window: low at
                    // 3.7, 2.7 and 1.7 seconds, high at 0.7 seconds. As long as the frame step
                    // stays under 20 ms, at least one frame lands in each window.
                    if (startCountdown.TotalMilliseconds > 3700 && startCountdown.TotalMilliseconds < 3720)
                        Audio.Audio.StartLow();

                    if (startCountdown.TotalMilliseconds > 2700 && startCountdown.TotalMilliseconds < 2720)
                        Audio.Audio.StartLow();

                    if (startCountdown.TotalMilliseconds > 1700 && startCountdown.TotalMilliseconds < 1720)
                        Audio.Audio.StartLow();

                    if (startCountdown.TotalMilliseconds > 700 && startCountdown.TotalMilliseconds < 720)
                        Audio.Audio.StartHigh();
                    
                    oldCountdown = startCountdown;
                    // The race begins as soon as 700 ms or less remain, which is the same moment
                    // as the high beep.
                    if (startCountdown.TotalMilliseconds <= 700)
                        GameManager.gameState = GameState.GameStarted;
                }


                if (GameManager.gameState == GameState.GameStarted)
                {
                    // Course time only grows while racing. Unfinished players' HUD timers read
                    // this shared value, so all of them show the same time.
                    GameManager.courseTime = GameManager.courseTime.Add(gameTime.ElapsedGameTime);
                }



                // Starts at 4 and drops by one for every inactive slot and every finished active
                // player, so zero means nobody is still racing. With no active players at all, it
                // reaches zero at once.
                int running = 4;
                for (int i = 0; i < 4; i++)
                {
                    if (GameManager.gamePlayers[i].Active)
                    {
                        if (GameManager.gamePlayers[i].finished)
                            running--;
                    }
                    else
                        running--;
                }
                if (running == 0)
                {

                    // This block runs on every frame from the moment everyone has finished until
                    // the lobby loads, so the stop and play calls repeat each frame.
                    Audio.Audio.StopThemeMusic(GameManager.gameCourses[0].themeNum, Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
                    Audio.Audio.PlayFinishMusic();

                    finishedCountdown = finishedCountdown.Subtract(gameTime.ElapsedGameTime);
                    if (finishedCountdown <= TimeSpan.Zero)
                    {
                        Audio.Audio.StopFinishMusic();
                        // High scores are switched back on as the screen hands over to the lobby.
                        HighscoreComponent.Global.Enabled = true;

                        LoadingScreen.Load(ScreenManager, false, ControllingPlayer, new LobbyScreen());
                    }
                }

                if (GameManager.gameCourses[0].themeNum == 2)
                {
                    // A new wind in the range -1.5 to 1.5 is picked only when the truncated random
                    // value is 45; otherwise the previous wind carries on.
                    if ((int)GameManager.RandomBetween(0, 50) == 45)
                        snowWind.X = GameManager.RandomBetween(-1.5f, 1.5f);     
                }

                for (int i = 0; i <= moveables.GetUpperBound(0); i++)
                {
                    // Movement is a fixed step per update, not scaled by elapsed time, and the
                    // wind only pushes sideways.
                    moveables[i].Position.X += moveables[i].Speed.X + snowWind.X;
                    moveables[i].Position.Y += moveables[i].Speed.Y;

                    // The bounds test uses strict inequalities, so a sprite exactly on an edge of
                    // the kill rectangle is not respawned.
                    if (moveables[i].Position.X > GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableKillRect.X && moveables[i].Position.X < GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableKillRect.X + GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableKillRect.Width && moveables[i].Position.Y > GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableKillRect.Y && moveables[i].Position.Y < GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableKillRect.Y + GameContent.gameThemes[GameManager.gameCourses[0].themeNum].MoveableKillRect.Height)
                    {
                        RespawnMoveable(i);
                    }
                }

                // Recomputed every frame so the HUD's placing images follow the latest finish
                // times.
                CalculateWinPositions();
            }
        }


        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");


            // Each active slot reads the gamepad for its own stored playerIndex, not the loop
            // index.
            for (int i = 0; i < 4; i++)
            {
                if (GameManager.gamePlayers[i].Active)
                {
                    int playerIndex = (int)GameManager.gamePlayers[i].playerIndex;

                    GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];

                    // The game pauses either if the user presses the pause button, or if
                    // they unplug the active gamepad. This requires us to keep track of
                    // whether a gamepad was ever plugged in, because we don't want to pause
                    // on PC if they are playing with a keyboard and have no gamepad at all!
                    bool gamePadDisconnected = !gamePadState.IsConnected && input.GamePadWasConnected[playerIndex];

                    if (input.IsPauseGame(GameManager.gamePlayers[i].playerIndex) || gamePadDisconnected)
                    {
                        // The pause menu is told whether the pausing slot equals the controlling
                        // player. Reading ControllingPlayer.Value requires a controlling player to
                        // be set, or it throws.
                        ScreenManager.AddScreen(new PauseMenuScreen(i == (int)ControllingPlayer.Value, ControllingPlayer.Value), GameManager.gamePlayers[i].playerIndex);
                    }
                    else
                    {
                        // Movement input is ignored during the countdown, so nobody can start
                        // early.
                        if (GameManager.gameState == GameState.GameStarted)
                        {
                            // Otherwise move the player position.
                            GameManager.gamePlayers[i].HandleInput(input);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // The current viewport is saved so the countdown and fade can be drawn over the whole
            // screen after the split views.
            Viewport vp = ScreenManager.GraphicsDevice.Viewport;

            // With one player, the current viewport is used as is and the theme is drawn
            // unsquished.
            if (GameManager.CountActivePlayers() == 1)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (GameManager.gamePlayers[i].Active)
                    {
                        DrawTheme(GameManager.gameCourses[i].themeNum, false);

                        // Opaque blending and depth testing are set again because DrawTheme's
                        // SpriteBatch changed both before the 3D course draw.
                        ScreenManager.GraphicsDevice.BlendState = BlendState.Opaque;
                        ScreenManager.GraphicsDevice.DepthStencilState = dss;
                        GameManager.gameCourses[i].Draw(gameTime, ScreenManager.SpriteBatch, ScreenManager.GraphicsDevice, GameManager.gamePlayers[i].coursePosition, GameManager.View, GameManager.Projection);
                        DrawShadow(i);
                        GameManager.gamePlayers[i].Draw(gameTime, ScreenManager.GraphicsDevice, GameManager.View);
                        DrawHud(i);
                    }
                }
            }
            else if (GameManager.CountActivePlayers() == 2)
            {
                // j counts the players drawn so far, so the first two active slots in index order
                // take the left and right viewports whatever their slot numbers are.
                int j = 0;
                for (int i = 0; i < 4; i++)
                {
                    Player p = GameManager.gamePlayers[i];
                    if (p.Active)
                    {
                        ScreenManager.GraphicsDevice.Viewport = viewPorts[j];
                        
                        // The squished path draws the theme's alternate background and horizon
                        // textures for the tall half-screen views.
                        DrawTheme(GameManager.gameCourses[i].themeNum, true);
                        
                        ScreenManager.GraphicsDevice.BlendState = BlendState.Opaque;
                        ScreenManager.GraphicsDevice.DepthStencilState = dss;

                        GameManager.gameCourses[i].Draw(gameTime, ScreenManager.SpriteBatch, ScreenManager.GraphicsDevice, GameManager.gamePlayers[i].coursePosition, GameManager.View, GameManager.Projection);
                        DrawShadow(i);
                        GameManager.gamePlayers[i].Draw(gameTime, ScreenManager.GraphicsDevice, GameManager.View);
                        DrawHud(i);
                        
                        j++;
                    }
                }
            }
            else if (GameManager.CountActivePlayers() > 2)
            {
                // With three or more players, each slot draws into the quarter that matches its
                // index, so an inactive slot leaves its quarter undrawn.
                for (int i = 0; i < 4; i++)
                {
                    Player p = GameManager.gamePlayers[i];
                    if (p.Active)
                    {
                        ScreenManager.GraphicsDevice.Viewport = viewPorts[i];
                        DrawTheme(GameManager.gameCourses[i].themeNum, false);

                        ScreenManager.GraphicsDevice.BlendState = BlendState.Opaque;
                        ScreenManager.GraphicsDevice.DepthStencilState = dss;
                        GameManager.gameCourses[i].Draw(gameTime, ScreenManager.SpriteBatch, ScreenManager.GraphicsDevice, GameManager.gamePlayers[i].coursePosition, GameManager.View, GameManager.Projection);
                        DrawShadow(i);
                        GameManager.gamePlayers[i].Draw(gameTime, ScreenManager.GraphicsDevice, GameManager.View);
                        DrawHud(i);
                    }
                }
            }
            // Restoring the full viewport centres the countdown on the whole screen instead of on
            // the last player's view.
            ScreenManager.GraphicsDevice.Viewport = vp;
            DrawCountdown();

            // If the game is transitioning between screens, draw a blackfade.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        /// <summary>
        /// Draws one SpriteBatch pass of background, moveables and horizon, in that order, so the
        /// moveables sit between the two layers. Positions are in pixels relative to the current
        /// viewport, so every view shows the same moveable layout. The layout for three or more
        /// players draws the moveables at half their texture size.
        /// </summary>
        private void DrawTheme(int theme, bool squish)
        {
            int vw, vh;
            Viewport vp = GameManager.screenManager.GraphicsDevice.Viewport;

            vw = vp.Width;

            // The width comes from the local copy and the height from the device; both read the
            // current viewport.
            vh = GameManager.screenManager.GraphicsDevice.Viewport.Height;
            ScreenManager.SpriteBatch.Begin();

            if (!squish)
            {
                if (GameManager.CountActivePlayers() > 2)
                {
                    ScreenManager.SpriteBatch.Draw(GameContent.gameThemes[theme].Background, new Rectangle(0, 0, vw, vh), Color.White);

                    for (int i = 0; i <= moveables.GetUpperBound(0); i++)
                    {
                        ScreenManager.SpriteBatch.Draw(GameContent.gameThemes[theme].Moveable, new Rectangle((int)moveables[i].Position.X, (int)moveables[i].Position.Y, GameContent.gameThemes[theme].Moveable.Width / 2, GameContent.gameThemes[theme].Moveable.Height / 2), Color.White);
                    }

                    ScreenManager.SpriteBatch.Draw(GameContent.gameThemes[theme].Horizon, new Rectangle(0, 0, vw, vh), Color.White);
                }
                else
                {
                    ScreenManager.SpriteBatch.Draw(GameContent.gameThemes[theme].Background, new Rectangle(0, 0, vw, vh), Color.White);
                    for (int i = 0; i <= moveables.GetUpperBound(0); i++)
                    {
                        ScreenManager.SpriteBatch.Draw(GameContent.gameThemes[theme].Moveable, moveables[i].Position, Color.White);
                    }
                    ScreenManager.SpriteBatch.Draw(GameContent.gameThemes[theme].Horizon, new Rectangle(0, 0, vw, vh), Color.White);
                }
            }
            else
            {
                ScreenManager.SpriteBatch.Draw(GameContent.gameThemes[theme].Background2, new Rectangle(0, 0, vw, vh), Color.White);
                for (int i = 0; i <= moveables.GetUpperBound(0); i++)
                {
                    ScreenManager.SpriteBatch.Draw(GameContent.gameThemes[theme].Moveable, moveables[i].Position, Color.White);
                }
                ScreenManager.SpriteBatch.Draw(GameContent.gameThemes[theme].Horizon2, new Rectangle(0, 0, vw, vh), Color.White);
            }
            
            ScreenManager.SpriteBatch.End();
            
            
        }

        /// <summary>
        /// Places the shared quad at the player's X position, 5.1 units up at Z 0, and sizes it by
        /// the player's shadowSize. It is then drawn alpha-blended as 4 vertices and 2 triangles
        /// for each pass of the effect.
        /// </summary>
        private void DrawShadow(int i)
        {

            shadowQuad.Origin = new Vector3(GameManager.gamePlayers[i].xPosition, 5.1f, 0);
            shadowQuad.update(GameManager.gamePlayers[i].shadowSize, GameManager.gamePlayers[i].shadowSize);

            ScreenManager.GraphicsDevice.BlendState = BlendState.AlphaBlend;

            quadEffect.Texture = GameContent.textureShadow;
            for (int j = 0; j < quadEffect.CurrentTechnique.Passes.Count; j++)
            {
                quadEffect.CurrentTechnique.Passes[j].Apply();

                ScreenManager.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, shadowQuad.Vertices, 0, 4, shadowQuad.Indexes, 0, 2);
            }
        }

        /// <summary>
        /// Draws one player's HUD inside their viewport. After finishing, it shows the placing and
        /// trophy images and the frozen finish time; before that, it shows the live course time.
        /// The timer trophy icons are drawn in both cases.
        /// </summary>
        private void DrawHud(int player)
        {
            
            ScreenManager.SpriteBatch.Begin();

            TimeSpan tempTime;
            if (GameManager.gamePlayers[player].finished)
            {
                tempTime = GameManager.gamePlayers[player].finishTime;    

                if (trophyAlpha[player] < 1)
                    trophyAlpha[player] += 0.05f;
                if (trophyZoom[player] < 1)
                    trophyZoom[player] += 0.05f;
            
                // With more than one player, the placing image is picked by winPosition, which
                // counts from 1. A lone player always gets finishPositions[0].
                if (GameManager.CountActivePlayers() > 1)
                {
                    CalculateWinPositions();
                    // The image sits at the viewport's horizontal centre, 200 pixels down, or 100
                    // with three or more players. Its scale is trophyZoom divided by 1.5, or by 3,
                    // so a fully grown quarter-screen image is drawn at one third size.
                    ScreenManager.SpriteBatch.Draw(GameContent.finishPositions[GameManager.gamePlayers[player].winPosition], new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, 200 / (GameManager.CountActivePlayers() > 2 ? 2 : 1)), null, Color.White * trophyAlpha[player],
                    0f, new Vector2(GameContent.finishPositions[GameManager.gamePlayers[player].winPosition].Width / 2, GameContent.finishPositions[GameManager.gamePlayers[player].winPosition].Height / 2), trophyZoom[player] / (GameManager.CountActivePlayers() > 2 ? 3 : 1.5f), SpriteEffects.None, 1f);
                
                }
                else
                {
                    ScreenManager.SpriteBatch.Draw(GameContent.finishPositions[0], new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, 200 / (GameManager.CountActivePlayers() > 2 ? 2 : 1)), null, Color.White * trophyAlpha[player],
                    0f, new Vector2(GameContent.finishPositions[0].Width / 2, GameContent.finishPositions[0].Height / 2), trophyZoom[player] / (GameManager.CountActivePlayers() > 2 ? 3 : 1.5f), SpriteEffects.None, 1f);
                
                }

                // wonTrophy values 0, 1 and 2 select bronze, silver and gold; any negative value
                // shows the no-trophy image.
                if (GameManager.gamePlayers[player].wonTrophy > -1)
                {
                    Texture2D drawThis = null;
                    switch (GameManager.gamePlayers[player].wonTrophy)
                    {
                        case 0:
                            drawThis = GameContent.trophyBronze;
                            break;
                        case 1:
                            drawThis = GameContent.trophySilver;
                            break;
                        case 2:
                            drawThis = GameContent.trophyGold;
                            break;
                    }

                    ScreenManager.SpriteBatch.Draw(drawThis, new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, 300 / (GameManager.CountActivePlayers() > 2 ? 2 : 1)), null, Color.White * trophyAlpha[player],
                        0f, new Vector2(drawThis.Width / 2, drawThis.Height / 2), trophyZoom[player] / (GameManager.CountActivePlayers() > 2 ? 3 : 1.5f), SpriteEffects.None, 1f);
                }
                else
                {
                    ScreenManager.SpriteBatch.Draw(GameContent.noTrophy, new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, 300 / (GameManager.CountActivePlayers() > 2 ? 2 : 1)), null, Color.White * trophyAlpha[player],
                        0f, new Vector2(GameContent.noTrophy.Width / 2, GameContent.noTrophy.Height / 2), trophyZoom[player] / (GameManager.CountActivePlayers() > 2 ? 3 : 1.5f), SpriteEffects.None, 1f);
                }
            }
            else
            {
                tempTime = GameManager.courseTime;
            }

            // Whole seconds and three-digit milliseconds are drawn separately. For example, 83.045
            // s becomes "83" and "045", with the seconds right-aligned to end 255 pixels from the
            // viewport's right edge.
            timesecs = ((int)tempTime.TotalSeconds).ToString();
            timemsecs = tempTime.Milliseconds.ToString("000");

            DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font3, dot, new Vector2(ScreenManager.GraphicsDevice.Viewport.Width - 245, 57), false, Color.Black, Color.White, 1f);
            DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font3, timesecs, new Vector2(ScreenManager.GraphicsDevice.Viewport.Width - 255 - GameContent.Font3.MeasureString(timesecs).X, 60), false, Color.Black, Color.White, 1f);
            DrawStrokedFont(ScreenManager.SpriteBatch, GameContent.Font3, timemsecs, new Vector2(ScreenManager.GraphicsDevice.Viewport.Width - 230, 60), false, Color.Black, Color.White, 1f);

            Texture2D timerTrophy = null;
            // Goes through bronze, silver and gold in that order, comparing the time with the
            // course's trophyTimes for this slot. All three icons share one position, so the gold
            // icon is drawn on top while it still counts. Once a trophy time is passed, that icon
            // slides down and fades.
            for (int i = 0; i < 3; i++)
            {
                if (tempTime < TimeSpan.FromSeconds(GameManager.gameCourses[player].trophyTimes[i]))
                {
                    switch (i)
                    {
                        case 0:
                            timerTrophy = GameContent.trophyBronzeS;
                            break;
                        case 1:
                            timerTrophy = GameContent.trophySilverS;
                            break;
                        case 2:
                            timerTrophy = GameContent.trophyGoldS;
                            break;
                    }
                    if (timerTrophy != null)
                        ScreenManager.SpriteBatch.Draw(timerTrophy, new Vector2(ScreenManager.GraphicsDevice.Viewport.Width - 140, 55), null, Color.White,
                           0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                }
                else
                {
                    switch (i)
                    {
                        case 0:
                            // The fade and slide advance once per HUD draw, so their speed follows
                            // the frame rate. Alpha goes from 1 to about 0 in roughly 100 draws,
                            // while the offset stops at 100 pixels.
                            if (timerTrophyBAlpha[player] > 0)
                                timerTrophyBAlpha[player] -= 0.01f;
                            if (timerTrophyBY[player] < 100)
                                timerTrophyBY[player]++;
                            timerTrophy = GameContent.trophyBronzeS;
                            ScreenManager.SpriteBatch.Draw(timerTrophy, new Vector2(ScreenManager.GraphicsDevice.Viewport.Width - 140, 55 + timerTrophyBY[player]), null, Color.White * timerTrophyBAlpha[player],
                           0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                            break;
                        case 1:
                            if (timerTrophySAlpha[player] > 0)
                                timerTrophySAlpha[player] -= 0.01f;
                            if (timerTrophySY[player] < 100)
                                timerTrophySY[player]++;
                            timerTrophy = GameContent.trophySilverS;                            
                            ScreenManager.SpriteBatch.Draw(timerTrophy, new Vector2(ScreenManager.GraphicsDevice.Viewport.Width - 140, 55 + timerTrophySY[player]), null, Color.White * timerTrophySAlpha[player],
                            0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                            break;
                        case 2:
                            if (timerTrophyGAlpha[player] > 0)
                                timerTrophyGAlpha[player] -= 0.01f;
                            if (timerTrophyGY[player] < 100)
                                timerTrophyGY[player]++;
                            timerTrophy = GameContent.trophyGoldS;                            
                            ScreenManager.SpriteBatch.Draw(timerTrophy, new Vector2(ScreenManager.GraphicsDevice.Viewport.Width - 140, 55 + timerTrophyGY[player]), null, Color.White * timerTrophyGAlpha[player],
                            0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                            break;
                    }
                }
            }
            ScreenManager.SpriteBatch.End();
        }

        /// <summary>
        /// For i from 3 down to 0, frame i appears once the whole seconds left drop below i + 1.
        /// With 3.x seconds left, only frame 3 shows; with 0.x left, all four show. Each frame
        /// zooms in to full size and then fades, and after the race starts Seconds stays 0, so the
        /// later frames finish their fade.
        /// </summary>
        private void DrawCountdown()
        {
            ScreenManager.SpriteBatch.Begin();

            int tx;
            for (int i = 3; i >= 0; i--)
            {
                if (startCountdown.Seconds < i + 1)
                {
                    if (goCount.Zoom[i] < 1)
                        goCount.Zoom[i] += 0.05f * GameManager.UpdateRate;
                    if (goCount.Zoom[i] == 1 && goCount.Alpha[i] > 0)
                        goCount.Alpha[i] -= 0.05f * GameManager.UpdateRate;

                    // Frames are 256 pixels square, taken from column (3 - i) of the sheet; frame
                    // 0 starts at x 768 and is 432 wide. The origin is set to the frame's centre
                    // so it is centred on the screen.
                    tx = 256;
                    if (i == 0)
                    {
                        tx = 432;
                    }

                    ScreenManager.SpriteBatch.Draw(GameContent.Go321, new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2), new Rectangle((3 - i) * 256, 0, tx, 256), Color.White * goCount.Alpha[i], 0f, new Vector2(tx / 2, 256 / 2), goCount.Zoom[i], SpriteEffects.None, 1f);
                
                
                }
            }
            ScreenManager.SpriteBatch.End();

            // Clamping after the draw lets zoom land on exactly 1; without it, float steps of 0.05
            // could stop just short of 1 or overshoot it, and the fade test for an exact 1 would
            // never pass.
            for (int i = 0; i < 4; i++)
            {
                goCount.Zoom[i] = MathHelper.Clamp(goCount.Zoom[i], 0, 1);
                goCount.Alpha[i] = MathHelper.Clamp(goCount.Alpha[i], 0, 1);
            }
        }

        /// <summary>
        /// Draws an outlined string: four copies in bcol, offset one pixel diagonally in each
        /// direction, then the text in fcol on top. When centered is set, half the measured size is
        /// used as the origin, so pos becomes the string's centre.
        /// </summary>
        private void DrawStrokedFont(SpriteBatch sb, SpriteFont sf, string text, Vector2 pos, bool centered, Color bcol, Color fcol, float scale)
        {
            sb.DrawString(sf, text, pos + new Vector2(-1, -1), bcol, 0f, centered ? new Vector2(sf.MeasureString(text).X / 2f, sf.MeasureString(text).Y / 2f) : Vector2.Zero, scale, SpriteEffects.None, 0);
            sb.DrawString(sf, text, pos + new Vector2(1, -1), bcol, 0f, centered ? new Vector2(sf.MeasureString(text).X / 2f, sf.MeasureString(text).Y / 2f) : Vector2.Zero, scale, SpriteEffects.None, 0);
            sb.DrawString(sf, text, pos + new Vector2(-1, 1), bcol, 0f, centered ? new Vector2(sf.MeasureString(text).X / 2f, sf.MeasureString(text).Y / 2f) : Vector2.Zero, scale, SpriteEffects.None, 0);
            sb.DrawString(sf, text, pos + new Vector2(1, 1), bcol, 0f, centered ? new Vector2(sf.MeasureString(text).X / 2f, sf.MeasureString(text).Y / 2f) : Vector2.Zero, scale, SpriteEffects.None, 0);
            sb.DrawString(sf, text, pos, fcol, 0f, centered ? new Vector2(sf.MeasureString(text).X / 2f, sf.MeasureString(text).Y / 2f) : Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Starts from the single-view camera, projection, fixed 60 Hz step and UpdateRate 1, then
        /// replaces them for two players or for three or more. The split layouts assume a 1280x720
        /// screen rather than reading the device size.
        /// </summary>
        private void SetupViewports()
        {
            GameManager.cameraPosition = new Vector3(0, 25, 30);
            GameManager.View = Matrix.CreateLookAt(GameManager.cameraPosition, new Vector3(0, 0, -10000), Vector3.Up);
            GameManager.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(80), (float)ScreenManager.GraphicsDevice.Viewport.Width / ScreenManager.GraphicsDevice.Viewport.Height, 1, 10000);
            ScreenManager.Game.TargetElapsedTime = TimeSpan.FromSeconds(1.0 / 60.0);
            GameManager.UpdateRate = 1f;

            // Two views of 639x720 each, covering pixels 0 to 638 and 641 to 1279, with a
            // two-pixel gap between them and the camera moved higher and further back.
            if (GameManager.CountActivePlayers() == 2)
            {
                GameManager.cameraPosition = new Vector3(0, 30, 35);
                viewPorts[0] = new Viewport();
                {
                    // viewPorts is an array, so these field writes change the stored structs in
                    // place; the braces only group the statements.
                    viewPorts[0].X = 0;
                    viewPorts[0].Y = 0;
                    viewPorts[0].Width = 1280 / 2 - 1;
                    viewPorts[0].Height = 720;
                    viewPorts[0].MinDepth = 0;
                    viewPorts[0].MaxDepth = 1;
                };
                viewPorts[1] = new Viewport();
                {
                    viewPorts[1].X = 1280 / 2 + 1;
                    viewPorts[1].Y = 0;
                    viewPorts[1].Width = 1280 / 2 - 1;
                    viewPorts[1].Height = 720;
                    viewPorts[1].MinDepth = 0;
                    viewPorts[1].MaxDepth = 1;
                };
                GameManager.View = Matrix.CreateLookAt(GameManager.cameraPosition, new Vector3(0, 0, -10000), Vector3.Up);
                // The aspect ratio is 639 / 720f, about 0.8875, matching the tall half-screen
                // views.
                GameManager.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(80), (1280 / 2 - 1) / 720f, 1, 10000);
                ScreenManager.Game.TargetElapsedTime = TimeSpan.FromSeconds(1.0 / 60.0);
                GameManager.UpdateRate = 1f;
            }
            // Four 639x359 quarters with two-pixel gaps between them. The aspect ratio is 639 /
            // 359, about 1.78, and all four quarters are built even when only three players are
            // active.
            if (GameManager.CountActivePlayers() > 2)
            {

                GameManager.cameraPosition = new Vector3(0, 25, 30);
                viewPorts[0] = new Viewport();
                {
                    viewPorts[0].X = 0;
                    viewPorts[0].Y = 0;
                    viewPorts[0].Width = 1280 / 2 - 1;
                    viewPorts[0].Height = 720 / 2 - 1;
                    viewPorts[0].MinDepth = 0;
                    viewPorts[0].MaxDepth = 1;
                };
                viewPorts[1] = new Viewport();
                {
                    viewPorts[1].X = 1280 / 2 + 1;
                    viewPorts[1].Y = 0;
                    viewPorts[1].Width = 1280 / 2 - 1;
                    viewPorts[1].Height = 720 / 2 - 1;
                    viewPorts[1].MinDepth = 0;
                    viewPorts[1].MaxDepth = 1;
                };
                viewPorts[2] = new Viewport();
                {
                    viewPorts[2].X = 0;
                    viewPorts[2].Y = 720 / 2 + 1;
                    viewPorts[2].Width = 1280 / 2 - 1;
                    viewPorts[2].Height = 720 / 2 - 1;
                    viewPorts[2].MinDepth = 0;
                    viewPorts[2].MaxDepth = 1;
                };
                viewPorts[3] = new Viewport();
                {
                    viewPorts[3].X = 1280 / 2 + 1;
                    viewPorts[3].Y = 720 / 2 + 1;
                    viewPorts[3].Width = 1280 / 2 - 1;
                    viewPorts[3].Height = 720 / 2 - 1;
                    viewPorts[3].MinDepth = 0;
                    viewPorts[3].MaxDepth = 1;
                };
                GameManager.View = Matrix.CreateLookAt(GameManager.cameraPosition, new Vector3(0, 0, -10000), Vector3.Up);
                GameManager.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(80), (1280 / 2 - 1) / (720 / 2 - 1f), 1, 10000);
                ScreenManager.Game.TargetElapsedTime = TimeSpan.FromSeconds(1.0 / 60.0);
                GameManager.UpdateRate = 1f;
            }
        }

        /// <summary>
        /// Submits each finished active player's time in seconds for this course, with an empty
        /// name. Each of them gains one win for every other active player who has not finished, or
        /// who placed the same or worse. For example, if A finishes in 40 s, B in 45 s and C never
        /// finishes, A gains 2 wins and B gains 1.
        /// </summary>
        private void SetHighScores()
        {
            CalculateWinPositions();
            for (int i = 0; i < 4; i++)
            {
                if (GameManager.gamePlayers[i].Active && GameManager.gamePlayers[i].finished)
                {
                    HighscoreComponent.Global.SetNewScore(GameManager.gamePlayers[i].playerIndex, GameManager.gamePlayers[i].finishTime.TotalSeconds, courseNum, "");
                    for (int j = 0; j < 4; j++)
                    {
                        if (j != i)
                        {
                            if (GameManager.gamePlayers[j].Active)
                            {
                                if (GameManager.gamePlayers[j].finished)
                                {
                                    // The comparison is greater-or-equal, so players who tie on
                                    // position each get a win over the other.
                                    if (GameManager.gamePlayers[j].winPosition >= GameManager.gamePlayers[i].winPosition)
                                    {
                                        GameManager.gamePlayers[i].numWins += 1;
                                    }
                                }
                                else
                                {
                                    GameManager.gamePlayers[i].numWins += 1;
                                }


                            }
                        }
                    }
                }
            }
            // Resets elapsed time so that the time spent saving scores is not counted by the next
            // screen's update.
            ScreenManager.Game.ResetElapsedTime();
        }

        /// <summary>
        /// Sets each finished active player's position to 1 plus the number of other finished
        /// active players with a strictly shorter time. Ties share a position, so finish times of
        /// 30, 30 and 35 s give positions 1, 1 and 3. Unfinished players keep their old value.
        /// </summary>
        private void CalculateWinPositions()
        {
            for (int i = 0; i < 4; i++)
            {
                if (GameManager.gamePlayers[i].Active && GameManager.gamePlayers[i].finished)
                {
                    GameManager.gamePlayers[i].winPosition = 1;
                    for (int j = 0; j < 4; j++)
                        if (GameManager.gamePlayers[j].Active && GameManager.gamePlayers[j].finished && i != j && GameManager.gamePlayers[i].finishTime > GameManager.gamePlayers[j].finishTime)
                            GameManager.gamePlayers[i].winPosition++;
                }
            }
        }
        #endregion
    }
}
