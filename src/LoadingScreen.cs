using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace TalbeNor
{
    /// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game itself. Normally one screen will transition off at the same time as
    /// the next screen is transitioning on, but for larger transitions that can
    /// take a longer time to load their data, we want the menu system to be entirely
    /// gone before we start loading the game.
    /// 
    /// This is done as follows:
    /// 
    /// - Tell all the existing screens to transition off.
    /// - Activate a loading screen, which will transition on at the same time.
    /// - The loading screen watches the state of the previous screens.
    /// - When it sees they have finished transitioning off, it activates the real
    ///    next screen, which may take a long time to load its data. The loading
    ///    screen will be the only thing displayed while this load is taking place.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// When false nothing is drawn, so menus appear without a loading message.
        /// </summary>
        bool loadingIsSlow;
        bool otherScreensAreGone;

        GameScreen[] screensToLoad;
        #endregion
        Texture2D m_backTexture;
        #region Initialization

        /// <summary>
        /// Private, so instances are made only through Load, which first tells the existing screens
        /// to exit.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
                              GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
            this.m_backTexture = screenManager.Game.Content.Load<Texture2D>("Images\\popup_small");
            // Switches the selected song to the menu song while loading.
            screenManager.m_SelectedSong = screenManager.m_MenuSong;
        }
        

        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                PlayerIndex? controllingPlayer,
                                params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                            loadingIsSlow,
                                                            screensToLoad);

            // Added after the ExitScreen calls, so once those screens finish leaving, this screen
            // is the only one left.
            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }

        #endregion

        #region Update and Draw
        
        /// <summary>
        /// Updates the loading screen.
        /// </summary>
        /// <param name="gameTime">XBox360 Framework gametime</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                    bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreensAreGone)
            {
                // Removed before the new screens are added, so it is not counted among them.
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    // Null entries in screensToLoad are skipped.
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                // Once the load has finished, we use ResetElapsedTime to tell
                // the  game timing mechanism that we have just finished a very
                // long frame, and that it should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }
        }


        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the old
            // screens have finished transitioning off. We check for
            // this in the Draw method, rather than in Update, because it
            // isn't enough just for the screens to be gone: in order for
            // the transition to look good we must have actually drawn
            // a frame without them before we perform the load.

            if ((ScreenState == ScreenState.Active) && 
                 (ScreenManager.GetScreens().Length == 1))
            {
                // The flag is set here in Draw and acted on by the next Update, so at least one
                // frame has been drawn without the old screens.
                otherScreensAreGone = true;
            }
 
            // The gameplay screen takes a while to load, so we display a
            // loading message while that is going on, but for menus, we
            // want to go straight to them as soon as possible, in order
            // to avoid any unnecessary extra frames of animation.

            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.Font;


                string message = "Loading...";

                if (ScreenManager.m_Avatar != null)
                {
                    // The avatar text goes on a second line.
                    message = message + "\n" + ScreenManager.m_Avatar.LoadingText;
                }

                // Center the text in the viewport.
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textSize = font.MeasureString(message);
                // Centred from the measured size: a 1280×720 viewport and 200×60 text give (540,
                // 330).
                Vector2 textPosition = (viewportSize - textSize) / 2;

                // All colours fade with the screen's TransitionAlpha.
                Color textColor = new Color(0, 0, 0, TransitionAlpha);
                Color shadowColor = new Color(255, 255, 255, TransitionAlpha);
                Color textureColor = new Color(Color.White, TransitionAlpha);

                // Draw the text.

                spriteBatch.Begin();

                spriteBatch.Draw(m_backTexture, viewportSize / 2 - new Vector2(m_backTexture.Width, m_backTexture.Height) / 2, textureColor);

                // Drawn first and one pixel down-right, the white copy shows as an edge under the
                // black text.
                spriteBatch.DrawString(font, message, textPosition + Vector2.One, shadowColor);
                spriteBatch.DrawString(font, message, textPosition, textColor);

                spriteBatch.End();
            }
        }


        #endregion
    }
}
