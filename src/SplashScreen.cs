/*
 * Shows a full-screen title image on a fixed schedule driven by Update. The image stays fully lit
 * for two seconds of active time and fades to black over the third second. After three seconds the
 * screen adds a bloom component, starts the loading screen with the background and main menu
 * screens, and exits. Draw reads m_fAlpha to tint the image.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace TalbeNor
{
    /// <summary>
    /// The splash screen shows the title image, fades it out and then
    /// loads the background and main menu screens.
    /// </summary>
    class SplashScreen : GameScreen
    {
        ContentManager content;
        Texture2D backgroundTexture;
        float m_fTime;
        GraphicsDeviceManager m_Graphics;

        float m_fAlpha;

        BloomComponent m_Bloom;

        public SplashScreen(GraphicsDeviceManager graphics)
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.5);
            m_fTime = 0.0f;
            m_fAlpha = 255f;
            m_Graphics = graphics;
        }

        public override void LoadContent()
        {
            // The content manager is created once and reused if content is loaded again.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            backgroundTexture = content.Load<Texture2D>(@"Images\NinjaFever_big");

            // Resetting here restarts the whole timed sequence on every load.
            m_fTime = 0.0f;
            m_fAlpha = 255f;

        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        /// <summary>
        /// Updates the splash screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // The base update always receives false for coveredByOtherScreen, whatever the caller
            // passes.
            base.Update(gameTime, otherScreenHasFocus, false);

            if (IsActive)
            {
                // Only active frames count toward the two- and three-second marks.
                m_fTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (m_fAlpha > 0 && m_fTime > 2.0f && m_fTime <= 3.0f)
                {
                    // At 2.5 seconds this gives 255 × 0.5 = 127.5. The return skips the hand-off
                    // check for this frame.
                    m_fAlpha = 255f * (3.0f - m_fTime);
                    return;
                }

                if (m_fTime > 3.0f)
                {
                    m_fAlpha = 0;

                    // The null check ensures the bloom component is added only once, even if this
                    // branch runs on later frames.
                    if (m_Bloom == null)
                    {
                        m_Bloom = new BloomComponent(ScreenManager.Game);
                        m_Bloom.Settings = BloomSettings.PresetSettings[6];
                        ScreenManager.Game.Components.Add(m_Bloom);
                    }

                    LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(ScreenManager.Game, m_Graphics), new MainMenuScreen(ScreenManager.Game, m_Graphics));
                    ScreenManager.RenderBackground = true;
                    ExitScreen();
                }
            }
        }

        /// <summary>
        /// Draws the splash screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Nothing is drawn while the Guide overlay is showing.
            if (!Guide.IsVisible)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

                byte fade = TransitionAlpha;

                // Opaque blending is used, so fading is done by darkening the color rather than
                // through transparency.
                spriteBatch.Begin(SpriteBlendMode.None);

                // Until the fade begins, m_fAlpha stays at 255 and the screen's transition alpha
                // is used. After that, the byte cast truncates, so 127.5 becomes 127.
                if (m_fAlpha < 255)
                    fade = (byte)m_fAlpha;

                // Equal red, green and blue values scale the image's brightness toward black.
                spriteBatch.Draw(backgroundTexture, fullscreen, new Color(fade, fade, fade));

                spriteBatch.End();
            }
        }
    }
}
