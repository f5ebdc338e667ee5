using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalbeNor
{
    /// <summary>
    /// Runs the game itself (GMPlay) for the controlling player. Start pauses; each time the game
    /// becomes over the retry menu opens; a player who signs out goes back to the main menu.
    /// </summary>
    class GameplayScreen : GameScreen
    {
        #region Fields
        Game m_Game;
        GraphicsDeviceManager m_Graphics;
        GMPlay m_GMPlay;

        bool m_bGameOver;
        #endregion

        #region Initialization

        public GameplayScreen(Game game, GraphicsDeviceManager graphics)
        {
            m_Game = game;
            m_Graphics = graphics;
            m_GMPlay = null;
            m_bGameOver = false;

            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// LoadingScreen adds this screen with the player who chose Play, so ControllingPlayer is
        /// set.
        /// </summary>
        public override void LoadContent()
        {
            m_GMPlay = new GMPlay();
            m_GMPlay.Init(ControllingPlayer.Value, ScreenManager, m_Game, m_Graphics, ScreenManager.m_SoundBankGameplay);

            ScreenManager.m_SelectedSong = ScreenManager.m_GameplaySong;
            ScreenManager.m_bSongStarted = false;

            // A game left from the pause menu leaves Paused set; the new one starts unpaused.
            ScreenManager.Paused = false;
        }

        public override void UnloadContent()
        {
            m_GMPlay.StopVibrations();
            m_GMPlay.End();
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsExiting)
                return;

            if (m_GMPlay.IsDisconnected())
            {
                LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(m_Game, m_Graphics), new MainMenuScreen(m_Game, m_Graphics));
                return;
            }

            if (!ScreenManager.Paused)
            {
                m_GMPlay.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }

            bool bGameOver = m_GMPlay.IsGameOver();
            if (bGameOver && !m_bGameOver)
            {
                ScreenManager.AddScreen(new PauseMenuScreen(true, "Game Over", "Retry", m_Game, m_Graphics, m_GMPlay, false), ControllingPlayer);
            }
            m_bGameOver = bGameOver;
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            if (input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out playerIndex))
            {
                ScreenManager.AddScreen(new PauseMenuScreen(false, "Paused", "Continue", m_Game, m_Graphics, m_GMPlay, true), ControllingPlayer);
            }
            else
            {
                m_GMPlay.HandleInput(input);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            m_GMPlay.Draw(ScreenManager.SpriteBatch);
        }

        public override void Draw(GameTime gameTime, ECameraStereoPass eCameraStereoPass)
        {
            m_GMPlay.Draw(ScreenManager.SpriteBatch, eCameraStereoPass);
        }

        #endregion
    }
}
