/*
 * Holds game-wide state as static fields that any code can read and write: camera, view and
 * projection matrices, per-model bone transform arrays, four player and course slots, timing, game
 * state, trophy counts and a shared random generator. Only some fields get initial values here, so
 * the matrices, the screen manager and the player slots must be assigned before use.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Run
{
    public static class GameManager
    {
        public static Vector3 cameraPosition = new Vector3(0f, 0.1f, 0);
        public static ScreenManager screenManager;

        // The aspect ratio determines how to scale 3d to 2d projection.
        public static float aspectRatio;

        // Array of shorter transform matrices corresponding to the
        // ModelBones, to efficiently find the absolute position of a model Part.
        public static Matrix[] standardTileTransforms;
        public static Matrix[] rampTileTransforms;
        public static Matrix[] boostTileTransforms;
        public static Matrix[] boxFrontTransforms;
        public static Matrix[] boxNoFrontTransforms;

        public static Matrix View;
        public static Matrix Projection;

        public static bool trophiesLoaded = false;

        public static Player[] gamePlayers = new Player[4];

        public static Course[] gameCourses = new Course[4];

        public static TimeSpan courseTime;

        public static PlayerIndex gameControllingPlayer;

        public static GameState gameState = GameState.CountDown;
        public static float UpdateRate = 1f;
        public static bool retrySelected = false;
        public static bool someoneLeft = false;

        public static int numTrophies = 0;
        /// <summary>
        /// Fixed at 50 entries, so any index above 49 throws.
        /// </summary>
        public static int[] courseTrophies = new int[50];

        /// <summary>
        /// Checks every one of the four slots, so each must already hold a Player or the loop
        /// throws on a null entry.
        /// </summary>
        public static int CountActivePlayers()
        {
            var ret = 0;
            for (var i = 0; i < 4; i++)
            {
                if (gamePlayers[i].Active)
                    ret++;
            }
            return ret;
        }

        public static Random random = new Random();

        /// <summary>
        /// Scales NextDouble's [0,1) value onto [min,max), e.g. min 2, max 6, draw 0.25 gives 2 +
        /// 0.25*4 = 3.
        /// </summary>
        public static float RandomBetween(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        public static int LastCoursePlayed = 0;
    }
}
