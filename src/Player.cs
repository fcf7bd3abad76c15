/*
 * Simulates one racer on a grid of tiles. HandleInput turns that player's gamepad into sideways
 * movement, jumps and a steering tilt, and Update moves the player along the course, applies
 * gravity and reacts to the tiles found at sample points around the player. A course position is
 * divided by 10 to give a tile row counted back from the far end of Tiles, and x maps to columns
 * 10 units wide starting at x = -25. Falling off the track winds the player back to a checkpoint.
 * Update also loads the signed-in gamer's avatar over several calls and chooses the animation that
 * Draw renders.
 */
namespace Run
{
    using System;
    using System.Collections.Generic;
    using CustomAvatarAnimation;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    using global::Run.Audio;

    public class Player
    {
        public string currTile = ""; 
        /// <summary>
        /// Slots 0 to 3 hold the presets cast from 0 to 3, and slot 4 holds Celebrate. Update
        /// indexes this array directly with (int)avatarState, so states 0 to 4 must match these
        /// slots.
        /// </summary>
        AvatarAnimation[] idleAnimations = new AvatarAnimation[5]; 
        public bool Active;
        public PlayerIndex playerIndex;
        public int playerNumber;
        /// <summary>
        /// Distance along the course. GetTileAtPosition and GetCheckpointTarget turn it into a tile
        /// row by dividing by 10 and counting back from the last column index of Tiles.
        /// </summary>
        public float coursePosition;
        /// <summary>
        /// Forward speed per update. Each update eases it toward courseBaseSpeed, and tiles, jumps,
        /// falls and steering push it up or down.
        /// </summary>
        private float courseSpeed;
        public float courseBaseSpeed = 1.0f;
        public float xPosition;
        public float yPosition;
        private float ySpeed;
        private float xSpeed;
        private bool isJumping;
        private bool isRamping;
        public bool isFalling;
        /// <summary>
        /// Clamped to 0..20 on each update. On the ground it is 8 minus half the height, and it
        /// shrinks while falling.
        /// </summary>
        public float shadowSize = 8f;
        /// <summary>
        /// A value of -1 means no rewind target has been chosen yet. It is set once per fall and
        /// goes back to -1 when the player respawns.
        /// </summary>
        private float checkpointTarget = -1;
        public float rot;
        public CustomAvatarAnimationPlayer runAnimPlayer;
        public AvatarState avatarState;
        /// <summary>
        /// -1 means no trophy. Otherwise it holds the highest index 0..2 whose trophy time the
        /// finish time met.
        /// </summary>
        public int wonTrophy = -1;
        public int winPosition;
        public int numWins;
        public bool finished;
        public AvatarRenderer avatarRenderer;
        public AvatarDescription avatarDescription;
        public IList<Matrix> currentBoneTransforms;
        public AvatarExpression customExpression;
        public int tilePosX;
        public int tilePosY;
        public Model PcDude;
        public TimeSpan finishTime;
        private Matrix[] Dudetransforms;
        /// <summary>
        /// 1 for normal steering and -1 on reverse tiles. It multiplies both the sideways speed and
        /// the tilt.
        /// </summary>
        private float controlModifier = 1.0f;

        /// <summary>
        /// Kept as fields so the ice sound can be paused and resumed, and mud and boost can be
        /// replaced with a fresh cue once the old one has stopped.
        /// </summary>
        private Cue cueMud, cueIce, cueBoost;

        private bool onIce = false;

        /// <summary>
        /// num indexes GameManager.gameCourses, so each player reads the tiles, checkpoints and
        /// trophy times of its own course.
        /// </summary>
        public Player(int num, PlayerIndex pi)
        {
            playerNumber = num;
            playerIndex = pi;
            runAnimPlayer = new CustomAvatarAnimationPlayer(GameContent.runAnim.Name, GameContent.runAnim.Length, GameContent.runAnim.Keyframes);

            for (int n = 0; n < 4; n++)
            {
                idleAnimations[n] = new AvatarAnimation((AvatarAnimationPreset)n);
            }
            idleAnimations[4] = new AvatarAnimation(AvatarAnimationPreset.Celebrate);


            customExpression = new AvatarExpression();
            PcDude = GameContent.pcDude;
            courseSpeed = 1.0f;
            xPosition = 0.0f;

            cueBoost = Audio.Audio.EffectsSoundBank.GetCue("boost");
            cueIce = Audio.Audio.EffectsSoundBank.GetCue("ice");
            cueMud = Audio.Audio.EffectsSoundBank.GetCue("mud");

            // Playing the ice cue and pausing it at once leaves it paused, so Update can switch it
            // with Resume and Pause.
            cueIce.Play();
            cueIce.Pause();

            Dudetransforms = new Matrix[PcDude.Bones.Count];
            PcDude.CopyAbsoluteBoneTransformsTo(Dudetransforms);
        }

        public void Update(GameTime gameTime)
        {
            // Course physics run only while the race is on. Avatar loading and animation further
            // down run in every game state.
            if (GameManager.gameState == GameState.GameStarted)
            {
                if (!finished)
                {
                    avatarState = AvatarState.Running;
                }

                // Eases toward the base speed. From 0 it takes about 40 updates at +0.025 to reach
                // 1.0, and any speed above the base decays by 0.01 per update.
                if (courseSpeed < courseBaseSpeed)
                {
                    courseSpeed += 0.025f;
                }
                if (courseSpeed > courseBaseSpeed)
                {
                    courseSpeed -= 0.01f;
                }

                // While falling, speed loses 0.1 here and another 0.3 below, so it drops about 0.4
                // per update while it is positive.
                if (isFalling && courseSpeed > 0.0f)
                {
                    courseSpeed -= 0.1f;
                }

                shadowSize = MathHelper.Clamp(shadowSize, 0, 20);

                if (isFalling)
                {
                    if (shadowSize > 0)
                    {
                        shadowSize -= 2 * GameManager.UpdateRate;
                    }

                    ySpeed -= 0.1f * GameManager.UpdateRate;

                    if (courseSpeed > 0.0f)
                    {
                        courseSpeed -= 0.3f;
                    }

                    // Below a height of -25, the course position winds back 3 units per update
                    // until it reaches the checkpoint. Then the player is put at the track centre,
                    // at rest and at ground height.
                    if (yPosition < -25)
                    {
                        if (checkpointTarget == -1)
                        {
                            // The target is computed only once per fall, from the same point 15
                            // ahead that the tile checks use.
                            checkpointTarget = GetCheckpointTarget(coursePosition + 15);
                        }

                        if (coursePosition > checkpointTarget)
                        {
                            coursePosition -= 3 * GameManager.UpdateRate;
                        }
                        else
                        {
                            isFalling = false;
                            courseSpeed = 0;
                            yPosition = 0;
                            ySpeed = 0;

                            xPosition = 0;
                            checkpointTarget = -1;
                        }
                    }
                }
                else
                {
                    // Not falling, so the shadow shrinks as the player rises. For example, at
                    // height 4 it is 8 - 2 = 6.
                    shadowSize = 8 - (yPosition / 2);
                }

                yPosition += ySpeed * GameManager.UpdateRate;

                // After finishing, the player stops moving forward and turns until rot reaches 3
                // radians.
                if (!finished)
                {
                    coursePosition += courseSpeed * GameManager.UpdateRate;
                }
                else if (rot < 3.0f)
                {
                    rot += 0.2f * GameManager.UpdateRate;
                }

                // All tile checks sample around this point, 15 units ahead of coursePosition.
                float pos = coursePosition + 15;

                // The race ends when fewer than 60 units remain before the far end. For example,
                // with a column upper bound of 50 the end is at 500, so the player finishes once
                // coursePosition passes 440.
                if ((GameManager.gameCourses[playerNumber].Tiles.GetUpperBound(1) * 10) - coursePosition < 60 && finished == false)
                {
                    finished = true;
                    finishTime = GameManager.courseTime;
                    avatarState = AvatarState.Cheer;
                    Audio.Audio.Applause();

                    //Award trophy!
                    for (int i = 0; i < 3; i++)
                    {
                        // Each trophy time that finishTime meets overwrites wonTrophy, so the last
                        // matching index is the one kept.
                        if (finishTime <= TimeSpan.FromSeconds(GameManager.gameCourses[playerNumber].trophyTimes[i])) { wonTrophy = i; }
                    }
                    if (wonTrophy > -1)
                    {
                        // courseTrophies stores the trophy index plus 1, and 0 means none. The
                        // first trophy on a course adds to numTrophies, and only a higher level
                        // replaces the stored value.
                        if (GameManager.courseTrophies[GameManager.gameCourses[playerNumber].courseNum] == 0)
                        {
                            GameManager.numTrophies++;
                        }
                        if (GameManager.courseTrophies[GameManager.gameCourses[playerNumber].courseNum] < wonTrophy+1)
                        {
                            GameManager.courseTrophies[GameManager.gameCourses[playerNumber].courseNum] = wonTrophy + 1;
                        }
                    }
                }

                // Check collisions

                if (yPosition > 0f)
                {
                    ySpeed -= 0.1f * GameManager.UpdateRate;
                }

                // At or below ground height, the player has no ground when all four samples are
                // empty tiles: 0.5 to each side, and 3 before and 3 after pos.
                if (yPosition <= 0f && isFalling == false)
                {
                    // A jump that lands over empty tiles turns into a fall. A jump that lands on
                    // track loses 0.3 speed and stops at height 0.
                    if (isJumping)
                    {
                        if (
                            GetTileAtPosition(xPosition - 0.5f, pos - 3).GetType() == typeof(EmptyTile) &&
                            GetTileAtPosition(xPosition + 0.5f, pos - 3).GetType() == typeof(EmptyTile) &&
                            GetTileAtPosition(xPosition - 0.5f, pos + 3).GetType() == typeof(EmptyTile) &&
                            GetTileAtPosition(xPosition + 0.5f, pos + 3).GetType() == typeof(EmptyTile)
                            )
                        {
                            isJumping = false;
                            isFalling = true;

                            if (courseSpeed > 1.0f)
                            {
                                courseSpeed = 1.0f;
                            }
                        }
                        else
                        {
                            ySpeed = 0;
                            yPosition = 0;

                            if (courseSpeed > 0.0f)
                            {
                                courseSpeed -= 0.3f;
                            }

                            isJumping = false;
                        }
                    }
                    // Standing over all-empty samples starts a fall, plays the fall sound and caps
                    // speed at 1.0. Otherwise height and vertical speed are held at zero.
                    if (
                        GetTileAtPosition(xPosition - 0.5f, pos - 3).GetType() == typeof(EmptyTile) &&
                        GetTileAtPosition(xPosition + 0.5f, pos - 3).GetType() == typeof(EmptyTile) &&
                        GetTileAtPosition(xPosition - 0.5f, pos + 3).GetType() == typeof(EmptyTile) &&
                        GetTileAtPosition(xPosition + 0.5f, pos + 3).GetType() == typeof(EmptyTile)
                        )
                    {
                        isRamping = false;
                        isFalling = true;
                        Audio.Audio.PlayerFall();
                        if (courseSpeed > 1.0f)
                        {
                            courseSpeed = 1.0f;
                        }
                    }
                    else
                    {
                        ySpeed = 0;
                        yPosition = 0;
                        isRamping = false;
                    }
                }

                // Ice is sampled 0.5 to each side, and 1 before and 1 after pos. Its sound plays
                // only near ground height and pauses while airborne. onIce makes HandleInput keep
                // sideways momentum.
                if (
                    GetTileAtPosition(xPosition - 0.5f, pos - 1).GetType() == typeof(IceTile) || GetTileAtPosition(xPosition + 0.5f, pos - 1).GetType() == typeof(IceTile)
                    || GetTileAtPosition(xPosition - 0.5f, pos + 1).GetType() == typeof(IceTile) || GetTileAtPosition(xPosition + 0.5f, pos + 1).GetType() == typeof(IceTile))
                {
                    onIce = true;

                    if (cueIce.IsPaused && yPosition <= 0 && yPosition > -0.5f)
                    {
                        cueIce.Resume();
                    }

                    if (cueIce.IsPlaying && yPosition > 0)
                    {
                        cueIce.Pause();
                    }

                }
                else
                {
                    onIce = false;
                    if (cueIce.IsPlaying)
                    {
                        cueIce.Pause();
                    }
                }

                // Reverse tiles flip steering only while on the ground, and the sound plays on the
                // switch from normal. Off them, normal steering comes back only once grounded or
                // ramping, so a jump from a reverse tile keeps reversed controls until landing.
                if ((
                    GetTileAtPosition(xPosition - 0.5f, pos - 1).GetType() == typeof(ReverseTile) || GetTileAtPosition(xPosition + 0.5f, pos - 1).GetType() == typeof(ReverseTile)
                    || GetTileAtPosition(xPosition - 0.5f, pos + 1).GetType() == typeof(ReverseTile) || GetTileAtPosition(xPosition + 0.5f, pos + 1).GetType() == typeof(ReverseTile))
                    && yPosition <= 0)
                {
                    if (controlModifier == 1 && yPosition >= 0)
                    {
                        Audio.Audio.PlayerReverse();
                    }
                    controlModifier = -1;
                }
                else
                {
                    if (yPosition <= 0 || isRamping)
                    {
                        controlModifier = 1;
                    }
                }

                // Mud is checked at the single point under the player. A prepared cue is played,
                // and a stopped one is replaced so it can play again. Speed drops 0.25 per update
                // while it is above 0.5.
                if (GetTileAtPosition(xPosition, pos).GetType() == typeof(SlowTile) && yPosition > -0.1f && isJumping == false)
                {
                    if (cueMud.IsPrepared)
                    {
                        cueMud.Play();
                    }
                    else if (cueMud.IsStopped)
                    {
                        cueMud = Audio.Audio.EffectsSoundBank.GetCue("mud");
                        cueMud.Play();
                    }

                    if (courseSpeed > 0.5f && !isJumping)
                    {
                        courseSpeed -= 0.25f;
                    }
                }

                // Near ground height, a ramp launches the player upward at 1.3 and raises speed to
                // at least 1.5 times the base speed.
                if (
                    GetTileAtPosition(xPosition - 0.5f, pos - 1).GetType() == typeof(RampTile) || GetTileAtPosition(xPosition + 0.5f, pos - 1).GetType() == typeof(RampTile)
                    || GetTileAtPosition(xPosition - 0.5f, pos + 1).GetType() == typeof(RampTile) || GetTileAtPosition(xPosition + 0.5f, pos + 1).GetType() == typeof(RampTile))
                {
                    if (yPosition < 3 && yPosition > -0.1f)
                    {
                        if (isRamping == false)
                        {
                            Audio.Audio.PlayerRamp();
                        }
                        isRamping = true;
                        ySpeed = +1.3f;
                        if (courseSpeed < courseBaseSpeed * 1.5)
                        {
                            courseSpeed = courseBaseSpeed * 1.5f;
                        }
                    }
                }
                else
                {
                    isRamping = false;
                }

                // When all four far samples are empty, a player within 0.1 below ground height
                // starts falling, with speed capped at 1.0.
                if (GetTileAtPosition(xPosition - 0.5f, pos - 3).GetType() == typeof(EmptyTile) &&
                    GetTileAtPosition(xPosition + 0.5f, pos - 3).GetType() == typeof(EmptyTile) &&
                    GetTileAtPosition(xPosition - 0.5f, pos + 3).GetType() == typeof(EmptyTile) &&
                    GetTileAtPosition(xPosition + 0.5f, pos + 3).GetType() == typeof(EmptyTile))
                {
                    if (yPosition <= 0 && yPosition > -0.1f)
                    {
                        isFalling = true;
                        if (courseSpeed > 1.0f)
                        {
                            courseSpeed = 1.0f;
                        }
                    }
                }

                // Boost is sampled 1 unit to each side at pos. On the ground it adds 0.1 speed per
                // update while speed is under 2.5 times the base, and the easing above then pulls
                // speed back by 0.01 per update.
                if (GetTileAtPosition(xPosition - 1, pos).GetType() == typeof(BoostTile) ||
                    GetTileAtPosition(xPosition + 1, pos).GetType() == typeof(BoostTile) ||
                    GetTileAtPosition(xPosition - 1, pos).GetType() == typeof(BoostTile) ||
                    GetTileAtPosition(xPosition + 1, pos).GetType() == typeof(BoostTile))
                {
                    if (yPosition <= 0 && yPosition > -0.1f)
                    {
                        if (courseSpeed < courseBaseSpeed * 2.5)
                        {
                            if (cueBoost.IsPrepared)
                            {
                                cueBoost.Play();
                            }
                            else if (cueBoost.IsStopped)
                            {
                                cueBoost = Audio.Audio.EffectsSoundBank.GetCue("boost");
                                cueBoost.Play();
                            }

                            courseSpeed += 0.1f;
                        }
                    }
                }
            }

            // Update character
            if (avatarRenderer == null)
            {
                // Runs on every update until a renderer exists. The asynchronous avatar request is
                // started on one call and collected on a later call.
                LoadAvatar(gameTime);
            }

            //Loop the idles
            if ((int)avatarState <= 4)
            {
                // When an animation reaches its end, Cheer rewinds and repeats, and the other
                // states pick a new random idle.
                idleAnimations[(int)avatarState].Update(gameTime.ElapsedGameTime, false);
                currentBoneTransforms = idleAnimations[(int)avatarState].BoneTransforms;
                
                if (idleAnimations[(int)avatarState].CurrentPosition == idleAnimations[(int)avatarState].Length)
                {
                    if (avatarState == AvatarState.Cheer)
                        idleAnimations[(int)avatarState].CurrentPosition = TimeSpan.Zero;
                    else
                        PlayRandomIdle();
                }
            }

            //Loop the running
            if (avatarState == AvatarState.Running)
            {
                // The looping run animation replaces the idle pose while running.
                runAnimPlayer.Update(gameTime.ElapsedGameTime, true);
                currentBoneTransforms = runAnimPlayer.BoneTransforms;
            }
        }

        /// <summary>
        /// Turns a course position into a row counted from the far end of Tiles and picks the first
        /// checkpoint with a larger row value, then turns that back into a course position. For
        /// example, with an upper bound of 100 and actualPos 235, the row is 23 and pos is 77; with
        /// checkPoints {90, 60}, 90 is chosen and the result is (100-90)*10 = 100. If no checkpoint
        /// qualifies, the result is 0.
        /// </summary>
        private float GetCheckpointTarget(float actualPos)
        {
            actualPos = (int)actualPos / 10;
            float ret = 0f;
            int pos = GameManager.gameCourses[playerNumber].Tiles.GetUpperBound(1) - (int)actualPos;
            int checkInt = -1;
            for (int i = 0; i <= GameManager.gameCourses[playerNumber].checkPoints.GetUpperBound(0); i++)
            {
                if (pos < GameManager.gameCourses[playerNumber].checkPoints[i])
                {
                    checkInt = i;
                    break;
                }
            }
            if (checkInt > -1)
            {
                ret = ((GameManager.gameCourses[playerNumber].Tiles.GetUpperBound(1) -
                                GameManager.gameCourses[playerNumber].checkPoints[checkInt])) * 10f;
            }

            return ret;
        }

        /// <summary>
        /// Maps an x position and a course position to a cell of Tiles, and stores the indices in
        /// tilePosX and tilePosY. Columns are 10 wide and start at x = -25, so x = 0.5 gives
        /// 25.5/10, which is column 2. Samples from x = -24 to 24 give columns 0 to 4. Rows count
        /// back from the last index of the second dimension.
        /// </summary>
        private object GetTileAtPosition(float xPosition, float yPosition)
        {
            yPosition = (int)yPosition / 10;
            tilePosX = (int)((xPosition + 25) / 10);
            tilePosY = GameManager.gameCourses[playerNumber].Tiles.GetUpperBound(1) - (int)yPosition;
            return GameManager.gameCourses[playerNumber].Tiles[tilePosX, tilePosY];
        }

        /// <summary>
        /// Reads the gamepad directly by playerIndex and does nothing once the player has finished.
        /// </summary>
        public void HandleInput(InputState input)
        {
            if (!finished)
            {
                GamePadState gpState = GamePad.GetState(playerIndex);
                GamePadThumbSticks gpThumbSticks = gpState.ThumbSticks;

                // Stick X is divided by (3 - courseSpeed), clamped to 1.3..3, so steering is
                // stronger at higher speed: at speed 1 the divisor is 2, and at 1.7 or above it is
                // 1.3. On ice, an idle stick leaves xSpeed as it was and a pushed stick adds X/40,
                // so momentum carries.
                if (gpThumbSticks.Left.Length() > 0.1f && isFalling == false && !onIce)
                { xSpeed = (GamePad.GetState(playerIndex).ThumbSticks.Left.X / MathHelper.Clamp((3 - courseSpeed), 1.3F, 3F)) * GameManager.UpdateRate * controlModifier; }
                else
                {
                    if (!onIce)
                        xSpeed = 0;
                    else
                        xSpeed += ((GamePad.GetState(playerIndex).ThumbSticks.Left.X / 40) * GameManager.UpdateRate * controlModifier);
                }
                xPosition += xSpeed;
                xPosition = MathHelper.Clamp(xPosition, -23f, 23f);

                // Each call with sideways movement on the ground costs 0.02 speed while speed is
                // above 0.25.
                if (xSpeed != 0 && courseSpeed > 0.25 && yPosition <= 0)
                {
                    courseSpeed -= 0.02f;
                }

                GamePadState gamepadState = GamePad.GetState(playerIndex);


                // A is read as held, not as a new press, so holding it jumps again as soon as the
                // player is back at ground height and not falling.
                if (gamepadState.Buttons.A == ButtonState.Pressed)
                {
                    if (yPosition <= 0f)
                    {
                        if (isFalling == false)
                        {
                            Audio.Audio.PlayerJump();
                            ySpeed = 1.2f;
                            isJumping = true;
                        }
                    }
                }
                // The tilt follows the stick and flips on reverse tiles.
                rot = -(GamePad.GetState(playerIndex).ThumbSticks.Left.X) * controlModifier;
            }
        }

        public void Draw(GameTime gameTime, GraphicsDevice graphicsDevice, Matrix view)
        {
            if (avatarRenderer != null)
            {
                avatarRenderer.Projection = GameManager.Projection;
                avatarRenderer.View = GameManager.View;

                // Scaled by 6, turned by rot around Y and placed at x, 5 units above the current
                // height, facing -Z.
                avatarRenderer.World = (Matrix.CreateScale(6) * Matrix.CreateRotationY(rot) * Matrix.CreateWorld(new Vector3(xPosition, 5f + yPosition, 0f), -Vector3.UnitZ, Vector3.UnitY));

                if (avatarState < AvatarState.Cheer)
                {
                    avatarRenderer.Draw(currentBoneTransforms, customExpression);
                }
                else
                {
                    avatarRenderer.Draw(currentBoneTransforms, customExpression);
                }
            }
        }

        /// <summary>
        /// Resets the player back to their default state
        /// </summary>
        public void Reset()
        {
            // courseSpeed restarts at 0, so the player speeds up from rest through the easing in
            // Update.
            coursePosition = 0;
            xPosition = yPosition = xSpeed = ySpeed = 0;
            isFalling = isRamping = onIce = false;
            rot = 0;
            finished = false;
            checkpointTarget = -1;
            shadowSize = 8;
            courseSpeed = 0;
            wonTrophy = -1;
            winPosition = 0;
            // Replaces any running or cheer state with a random idle.
            PlayRandomIdle();

            if (GameManager.gameCourses[playerNumber] != null)
            {
                GameManager.gameCourses[playerNumber].finishLinePosition = Vector3.Zero;
            }
        }

        #region Avatar Requirments

        void LoadAvatar(GameTime gameTime)
        {
            TryToLoadUserAvatar();
        }
        
        IAsyncResult avatarResult;

        /// <summary>
        /// Called repeatedly until it succeeds. With a signed-in gamer, the first call starts the
        /// asynchronous request. Later calls check whether it has finished, then build the renderer
        /// from the description, or fall back to a random avatar if the description is invalid. It
        /// returns true only on the call that completes; with no signed-in gamer it returns false
        /// every time.
        /// </summary>
        bool TryToLoadUserAvatar()
        {
            UnloadAvatar();
            if (Gamer.SignedInGamers[playerIndex] != null)
            {
                if (avatarResult == null)
                {
                    avatarResult = AvatarDescription.BeginGetFromGamer(Gamer.SignedInGamers[playerIndex], null, null);
                }
                else
                {
                    if (avatarResult.IsCompleted)
                    {
                        this.avatarDescription = AvatarDescription.EndGetFromGamer(avatarResult);

                        if (avatarDescription.IsValid)
                            avatarRenderer = new AvatarRenderer(avatarDescription, true);
                        else
                            LoadRandomAvatar();

                        avatarResult = null;

                        //Start an idle animation
                        PlayRandomIdle();

                        return true;
                    }
                }
            }
            return false;
        }

        void PlayRandomIdle()
        {
            // Next(3) gives 0 to 2, so only the first three idle slots are ever chosen here.
            avatarState = ((AvatarState)GameManager.random.Next(3));
            idleAnimations[(int)avatarState].CurrentPosition = TimeSpan.Zero;
        }

        void LoadRandomAvatar()
        {
            UnloadAvatar();

            avatarDescription = AvatarDescription.CreateRandom();
            avatarRenderer = new AvatarRenderer(avatarDescription);
        }

        void UnloadAvatar()
        {
            if (avatarRenderer != null)
            {
                avatarRenderer.Dispose();
                avatarRenderer = null;
            }
        }

        #endregion
    }
}
