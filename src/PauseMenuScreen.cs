/*
 * Pause popup whose entries depend on who opened it. The controlling player gets Resume, then
 * Retry only when exactly one player is active, then Exit to Lobby. Any other player gets Resume
 * and Leave Game. Exit and Leave ask for confirmation in a message box before returning to the
 * lobby. Retry only sets a flag and closes the popup.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

namespace Run
{
    class PauseMenuScreen : MenuScreen
    {
        private PlayerIndex gameController;

        public PauseMenuScreen(bool controlling, PlayerIndex actualController)
            : base("Paused")
        {
            // As a popup, the screens beneath it stay visible, and Draw dims them.
            IsPopup = true;

            gameController = actualController;

            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            MenuEntry quitGameMenuEntry = new MenuEntry("Exit to Lobby");
            MenuEntry leaveGameMenuEntry = new MenuEntry("Leave Game");
            MenuEntry retryGameMenuEntry = new MenuEntry("Retry");

            // Resume reuses the base cancel handler, which just closes the popup.
            resumeGameMenuEntry.Selected += OnCancel;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;
            leaveGameMenuEntry.Selected += LeaveGameMenuEntrySelected;
            retryGameMenuEntry.Selected += RetryMenuEntrySelected;

            MenuEntries.Add(resumeGameMenuEntry);

            if (controlling)
            {
                // Retry is offered only when exactly one player is active.
                if (GameManager.CountActivePlayers() == 1)
                    MenuEntries.Add(retryGameMenuEntry);
                    
                MenuEntries.Add(quitGameMenuEntry);
            }
            else
            {
                MenuEntries.Add(leaveGameMenuEntry);
            }
        }


        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen quitGameMessageBox = new MessageBoxScreen("Exit to lobby?");

            quitGameMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(quitGameMessageBox, ControllingPlayer);
        }

        void RetryMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Closing the popup hands the retry request over through this shared flag.
            GameManager.retrySelected = true;
            ExitScreen();
        }

        void LeaveGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen quitGameMessageBox = new MessageBoxScreen("Leave the game?");

            quitGameMessageBox.Accepted += ConfirmLeaveMessageBoxAccepted;

            ScreenManager.AddScreen(quitGameMessageBox, ControllingPlayer);
        }

        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Stops the music of the theme used by gameCourses[0], plus the finish music, before
            // loading the lobby.
            Audio.Audio.StopThemeMusic(GameManager.gameCourses[0].themeNum, Microsoft.Xna.Framework.Audio.AudioStopOptions.AsAuthored);
            Audio.Audio.StopFinishMusic();
            LoadingScreen.Load(ScreenManager, false, ControllingPlayer, new LobbyScreen());
        }

        void ConfirmLeaveMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Indexes by the player who accepted the message box, so a pad number above the player
            // count would overflow gamePlayers. The player is deactivated, their avatar and wins
            // are cleared, and the departure is flagged. Unlike exit, this path does not stop the
            // finish music.
            GameManager.gamePlayers[(int)e.PlayerIndex].Active = false;
            GameManager.gamePlayers[(int)e.PlayerIndex].avatarRenderer = null;
            GameManager.gamePlayers[(int)e.PlayerIndex].numWins = 0;
            GameManager.someoneLeft = true;
            Audio.Audio.StopThemeMusic(GameManager.gameCourses[0].themeNum, Microsoft.Xna.Framework.Audio.AudioStopOptions.AsAuthored);
            // The lobby is loaded under the controller stored when the popup was created.
            LoadingScreen.Load(ScreenManager, false, gameController, new LobbyScreen());
        }

        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            base.Draw(gameTime);
        }
    }
}
