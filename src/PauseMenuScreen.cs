using Microsoft.Xna.Framework;

namespace TalbeNor
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        #region Fields
        GraphicsDeviceManager m_Graphics;
        Game m_Game;
        GameMode m_GameMode;

        bool m_bFadeBackground;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseMenuScreen(bool bRetry, string sMenuName, string sContinueOption, Game game, GraphicsDeviceManager graphics, GameMode gameMode, bool bFadeBackground)
            : base(sMenuName)
        {
            m_Game = game;
            m_Graphics = graphics;
            m_GameMode = gameMode;
            m_bFadeBackground = bFadeBackground;
            // Popup, so the screens beneath keep drawing under this menu.
            IsPopup = true;

            // Create our menu entries.
            MenuEntry ContinueGameMenuEntry = new MenuEntry(sContinueOption);
            MenuEntry RetryLevelMenuEntry = new MenuEntry("Restart");
            RetryLevelMenuEntry.Selected += RetryLevelSelected;
            MenuEntry QuitGameMenuEntry = new MenuEntry("Exit");

            // With bRetry, the continue option restarts the level and no separate Restart entry is
            // listed. Otherwise continue resumes the game. The resulting menu is
            // Continue/Restart/Exit, or Continue/Exit.
            if (!bRetry)
            {
                ContinueGameMenuEntry.Selected += OnCancel;
            }
            else
            {
                ContinueGameMenuEntry.Selected += RetryLevelSelected;
            }

            QuitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(ContinueGameMenuEntry);
            if (!bRetry)
            {
                menuEntries.Add(RetryLevelMenuEntry);
            }
            MenuEntries.Add(QuitGameMenuEntry);
        }
        

        public override void LoadContent()
        {
            base.LoadContent();

            // The game is flagged paused only when this menu darkens the background.
            ScreenManager.Paused = m_bFadeBackground;
        }
        #endregion

        #region Handle Input

        /// <summary>
        /// Handler for when the menu is cancelled; unpauses the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Cleared before the base call, so it is unpaused even when a disabled back button
            // keeps the menu open.
            ScreenManager.Paused = false;

            base.OnCancel(playerIndex);

        }

        private void RetryLevelSelected (object sender, PlayerIndexEventArgs e)
        {
            
            // With no GameMode, Restart only closes the menu.
            if (m_GameMode != null)
            {
                m_GameMode.StartNewGame();
            }
            
            // Closes through the override above, so the restarted game is unpaused, for the
            // player who chose the entry.
            OnCancel(e.PlayerIndex);

        }

        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            string message = "Do you really want to leave?";

            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(message, false, false);

            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;
            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to quit" message box. This uses the loading screen to
        /// transition from the game back to the main menu screen.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {

            // Leaves gameplay through the loading screen, bringing back the background and main
            // menu.
            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(m_Game, m_Graphics), new MainMenuScreen(m_Game, m_Graphics));
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the pause menu screen. This darkens down the gameplay screen
        /// that is underneath us, and then chains to the base MenuScreen.Draw.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {        
            if (m_bFadeBackground == true)
            {
                // Darken down any other screens that were drawn beneath the popup.
                ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            }

            // Draw the menu window and buttons
            base.Draw(gameTime);
        }

        #endregion

    }
}
