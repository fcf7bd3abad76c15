#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace Run
{
    /// <summary>
    /// Goes between two sets of screens: it takes every screen off, and once they are gone adds
    /// the new ones.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        #region Fields

        GameScreen[] screensToLoad;

        #endregion

        #region Initialization

        private LoadingScreen(GameScreen[] screensToLoad)
        {
            this.screensToLoad = screensToLoad;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Takes every screen off, then adds screensToLoad for controllingPlayer. loadingIsSlow is
        /// accepted for the callers' sake; every load here is quick.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                PlayerIndex? controllingPlayer,
                                params GameScreen[] screensToLoad)
        {
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            LoadingScreen loadingScreen = new LoadingScreen(screensToLoad);

            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Once this is the only screen left, the previous ones are gone.
            if ((ScreenState == ScreenState.Active) &&
                (ScreenManager.GetScreens().Length == 1))
            {
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                // Loading may have taken a while; no catch-up frames for it.
                ScreenManager.Game.ResetElapsedTime();
            }
        }

        #endregion
    }
}
