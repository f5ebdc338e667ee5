/*
 * Shows a credits screen: a fixed list of text lines scrolls upward from the bottom of the
 * viewport and starts over once the last line has left the top. Update moves the shared vertical
 * offset each frame. Draw lays every line out below that offset, each centred horizontally with a
 * one-pixel shadow, and fades it with the screen transition. The header image comes from a content
 * manager that this screen owns, created in LoadContent and released in UnloadContent.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


namespace TalbeNor
{
    class CreditsMenuScreen : MenuScreen
    {
        List<string> m_aCredits;
        /// <summary>
        /// A value of 0 means the start position has not been set yet. The first Update replaces it
        /// with the viewport height.
        /// </summary>
        float m_fHeaderStartPosition;
        float m_fHeaderCurrentPosition;
        /// <summary>
        /// Vertical distance in pixels between consecutive credit lines. It is also used to compute
        /// the total height of the block.
        /// </summary>
        float m_fLineSpacing;

        #region Graphics Data

        ContentManager content;

        Texture2D backgroundTexture;

        #endregion
        /// <summary>
        /// Constructor.
        /// </summary>
        public CreditsMenuScreen() : base("") 
        {
            m_bShowPurchase = false;
            m_aCredits = new List<string>();
            m_fHeaderStartPosition = 0;
            m_fHeaderCurrentPosition = m_fHeaderStartPosition;
            m_fLineSpacing = 40;
            m_aCredits.Add("Avatar... FLY!");
            m_aCredits.Add("(c) Example Studio 2010");
            m_aCredits.Add("www.studio.example");
            // Empty entries take up a full line of spacing, which leaves a visible gap between
            // sections.
            m_aCredits.Add("");
            m_aCredits.Add("GAME DESIGN");
            m_aCredits.Add("Alex Moreno");
            m_aCredits.Add("");
            m_aCredits.Add("ART");
            m_aCredits.Add("Jordi Serra   Carlos Ferrer");
            m_aCredits.Add("");
            m_aCredits.Add("ANIMATION");
            m_aCredits.Add("Laura Vidal");
            m_aCredits.Add("");
            m_aCredits.Add("PROGRAMMING");
            m_aCredits.Add("Alex Moreno   Jordi Serra");
            m_aCredits.Add("");
            m_aCredits.Add("MUSIC");
            m_aCredits.Add("Jordi Serra");
            m_aCredits.Add("");
            m_aCredits.Add("QA & TESTING");
            m_aCredits.Add("Oscar Pons");
            m_aCredits.Add("");
   

        
           
        }

        public override void LoadContent()
        {
            // The manager is created only once, so reloading the screen reuses it instead of
            // allocating a new one.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            backgroundTexture = content.Load<Texture2D>("Images\\AvatarFly");
        }


        public override void UnloadContent()
        {
            // Releases the background texture along with everything else loaded through this
            // screen's own manager.
            content.Unload();
        }

       
        /// <summary>
        /// Updates the credits.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            //Move Credits
            if (m_fHeaderStartPosition <= 0)
            {
                m_fHeaderStartPosition = ScreenManager.GraphicsDevice.Viewport.Height;
                m_fHeaderCurrentPosition = m_fHeaderStartPosition;
            }
            else
                m_fHeaderCurrentPosition-= ((float)gameTime.ElapsedGameTime.TotalSeconds * 50);

            // The 22 lines at 40 pixels make the block 880 pixels tall. On a 720-pixel viewport it
            // restarts once the offset drops below -880, which is a 1600-pixel trip taking 32
            // seconds.
            if (m_fHeaderCurrentPosition + (m_aCredits.Count * m_fLineSpacing) < 0)
            {
                m_fHeaderCurrentPosition = m_fHeaderStartPosition;
            }
        }


        /// <summary>
        /// Draws the credits.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle safeArea = viewport.TitleSafeArea;

            Color color = Color.WhiteSmoke;
            Color colorShadow = Color.Black;

            color.A = this.TransitionAlpha;
            colorShadow.A = this.TransitionAlpha;

            spriteBatch.Begin();

            for (int i = 0; i < m_aCredits.Count; ++i)
            {
                // The shadow is drawn first and offset by one pixel, so the main text drawn next
                // covers most of it.
                spriteBatch.DrawString(font, m_aCredits[i], new Vector2(1 + (viewport.Width / 2 - font.MeasureString(m_aCredits[i]).X / 2), 1 + m_fHeaderCurrentPosition + (m_fLineSpacing * i)), colorShadow);
                spriteBatch.DrawString(font, m_aCredits[i], new Vector2(viewport.Width / 2 - font.MeasureString(m_aCredits[i]).X / 2, m_fHeaderCurrentPosition + (m_fLineSpacing * i)), color);
            }

            // Drawn after the text, so the image sits on top of any credit line scrolling under
            // it. It is centred on the title-safe area and placed 50 pixels above that area's top.
            spriteBatch.Draw(backgroundTexture, new Vector2(safeArea.Center.X - backgroundTexture.Width / 2, safeArea.Top  - 50), Color.White);

            spriteBatch.End();
        }


    }
}
