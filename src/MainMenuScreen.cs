using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace TalbeNor
{
    /// <summary>
    /// The main menu: Play, Hall of Fame, Credits and Exit. Exit and cancel both ask first.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        #region Fields
        Game m_Game;
        GraphicsDeviceManager m_Graphics;
        #endregion

        #region Initialization

        public MainMenuScreen(Game game, GraphicsDeviceManager graphics)
            : base("Main Menu")
        {
            m_Game = game;
            m_Graphics = graphics;

            MenuEntry playMenuEntry = new MenuEntry("Play");
            MenuEntry hallOfFameMenuEntry = new MenuEntry("Hall of Fame");
            MenuEntry creditsMenuEntry = new MenuEntry("Credits");
            MenuEntry exitMenuEntry = new MenuEntry("Exit");

            playMenuEntry.Selected += PlayMenuEntrySelected;
            hallOfFameMenuEntry.Selected += HallOfFameMenuEntrySelected;
            creditsMenuEntry.Selected += CreditsMenuEntrySelected;
            exitMenuEntry.Selected += OnCancel;

            MenuEntries.Add(playMenuEntry);
            MenuEntries.Add(hallOfFameMenuEntry);
            MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

        /// <summary>
        /// Entering the menus plays the menu song again.
        /// </summary>
        public override void LoadContent()
        {
            ScreenManager.m_SelectedSong = ScreenManager.m_MenuSong;
            ScreenManager.m_bSongStarted = false;
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// The choosing gamer's avatar is made here, with no world yet, so the loading screen can
        /// tell its state and the player can fly it.
        /// </summary>
        void PlayMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            AvatarDescription avatarDescription = null;
            SignedInGamer gamer = Gamer.SignedInGamers[e.PlayerIndex];
            if (gamer != null)
            {
                avatarDescription = gamer.Avatar;
            }
            if (avatarDescription == null || !avatarDescription.IsValid)
            {
                avatarDescription = AvatarDescription.CreateRandom();
            }

            Avatar avatar = new Avatar();
            avatar.Init(null, m_Game.Content, null, avatarDescription);
            ScreenManager.m_Avatar = avatar;

            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen(m_Game, m_Graphics));
        }

        void HallOfFameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new HighScoresMenuScreen(), e.PlayerIndex);
        }

        void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreditsMenuScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Leaving the main menu asks to confirm before the game ends.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Are you sure you want to exit?");

            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }

        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            m_Game.Exit();
        }

        #endregion
    }
}
