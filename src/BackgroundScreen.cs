using System;
using Microsoft.Xna.Framework;

namespace TalbeNor
{
    /// <summary>
    /// The scene behind the menus: a base game mode with its waypoint camera, islands, clouds,
    /// ocean and light. It is never covered, so it keeps updating under the menus, and it is drawn
    /// while ScreenManager.RenderBackground is on.
    /// </summary>
    class BackgroundScreen : GameScreen
    {
        #region Fields
        Game m_Game;
        GraphicsDeviceManager m_Graphics;
        GameMode m_GameMode;
        #endregion

        #region Initialization

        public BackgroundScreen(Game game, GraphicsDeviceManager graphics)
        {
            m_Game = game;
            m_Graphics = graphics;
            m_GameMode = null;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            m_GameMode = new GameMode();
            m_GameMode.Init(ScreenManager, m_Game, m_Graphics, ScreenManager.m_SoundBankInterface);
            m_GameMode.CreateEnvironment();
        }

        public override void UnloadContent()
        {
            m_GameMode.End();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Passes false for coveredByOtherScreen, so the scene stays on under the menus.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, false);

            m_GameMode.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
        }

        public override void Draw(GameTime gameTime)
        {
            if (ScreenManager.RenderBackground)
            {
                m_GameMode.Draw(ScreenManager.SpriteBatch);
            }
        }

        public override void Draw(GameTime gameTime, ECameraStereoPass eCameraStereoPass)
        {
            if (ScreenManager.RenderBackground)
            {
                m_GameMode.Draw(ScreenManager.SpriteBatch, eCameraStereoPass);
            }
        }

        #endregion
    }
}
