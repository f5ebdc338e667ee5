/*
 * Shows the victory screen: a full-screen background image, a centred congratulation text, a small
 * line near the bottom, and a pulsing button glyph with a Continue label. LoadContent loads the
 * image, fills in the text and switches the ScreenManager's selected song to the menu song.
 * HandleInput waits for the menu-select input and then hands over to LoadingScreen with fresh
 * background and main menu screens. Draw runs two SpriteBatch passes each frame, and every colour
 * carries TransitionAlpha so the whole screen fades with its transitions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace TalbeNor
{
    class EndGameScreen : GameScreen
    {
        Texture2D backTexture;
        string m_sText;
        Microsoft.Xna.Framework.Game m_Game;
        GraphicsDeviceManager m_Graphics;

        /// <summary>
        /// This screen just displays a bunch of text. Selecting with the menu
        /// select input will cause it to exit.
        /// </summary>
        public EndGameScreen(Microsoft.Xna.Framework.Game game, GraphicsDeviceManager graphics)
        {
            // These durations set how long the fade-in and fade-out take.
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);

            // The game and graphics references are kept only to build the menu screens when the
            // player continues.
            m_Game = game;
            m_Graphics = graphics;

            m_sText = "";
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            backTexture = content.Load<Texture2D>("Images\\Game_Completed");

            SetText();
            // The song is only selected here; nothing in this screen starts playing it.
            ScreenManager.m_SelectedSong = ScreenManager.m_MenuSong;
            ScreenManager.m_bSongStarted = false;
        }

        public void SetText()
        {
            // Lines are padded with leading spaces because the whole block is measured and centred
            // as one string, not line by line.
            m_sText = "The Human Kind celebrates your victory!\n";
            m_sText += "            Earth is again a safe place to live.\n";
            m_sText += "         Your courage will be remembered...\n";
            m_sText += "                                     FOREVER.\n";

        }

        /// <summary>
        /// Responds to user input, allowing the player to proceed back to main menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {

                // Reached only when IsMenuSelect reports a press for ControllingPlayer. The
                // background and main menu screens are created fresh from the stored game and
                // graphics references.
                LoadingScreen.Load(ScreenManager, false, null,
                                           new BackgroundScreen(m_Game, m_Graphics),
                                           new MainMenuScreen(m_Game, m_Graphics));

            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font, fontSmall;
            font = ScreenManager.Font;
            fontSmall = ScreenManager.FontSmall;
            // TransitionAlpha*2/3 uses integer division, so full opacity of 255 gives 170, dimming
            // whatever lies behind before the image is drawn.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle safe_rect = viewport.TitleSafeArea;

            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Color color = new Color(Color.White, TransitionAlpha);
            Color colordark = new Color(Color.Black, TransitionAlpha);

            //DRAW BACK
            spriteBatch.Begin();
            // The background is stretched over the whole viewport, not the title-safe area,
            // whatever the image's own size.
            Rectangle back_rect = new Rectangle(0, 0, viewport.Width, viewport.Height);
            spriteBatch.Draw(backTexture, back_rect, color);


            // Draw the game status message.
            Vector2 titlePosition;
            // The size is measured over all four lines, so the block is centred as a whole and
            // then pushed 110 pixels below the centre.
            Vector2 titleSize = font.MeasureString(m_sText);

            // Center the text in the viewport.
            titlePosition = viewportSize / 2 - titleSize / 2 + new Vector2(0, 110);

            // Draw the text shifted by one pixel in each direction with a darker color
            // to fake a cheap drop shadow.
            spriteBatch.DrawString(font, m_sText, titlePosition + Vector2.One, colordark);
            // Together with the previous draw, these give shadows at (1,1), (-1,-1), (0,1) and
            // (0,-1); there is no purely horizontal offset.
            spriteBatch.DrawString(font, m_sText, titlePosition - Vector2.One, colordark);
            spriteBatch.DrawString(font, m_sText, titlePosition + Vector2.UnitY, colordark);
            spriteBatch.DrawString(font, m_sText, titlePosition - Vector2.UnitY, colordark);
            spriteBatch.DrawString(font, m_sText, titlePosition, new Color(Color.Khaki, TransitionAlpha));

            // Draw the message
            string line = "All your ships are belong to us...";

            titleSize = fontSmall.MeasureString(line);
            // Centred horizontally, with its top 50 pixels above the bottom of the title-safe
            // area.
            titlePosition = new Vector2(viewportSize.X / 2 - titleSize.X / 2, viewport.TitleSafeArea.Bottom - 50);
            spriteBatch.DrawString(fontSmall, line, titlePosition + Vector2.One, colordark);
            spriteBatch.DrawString(fontSmall, line, titlePosition, new Color(Color.Khaki, TransitionAlpha));

            //TOUCH PRESS...
            spriteBatch.End();

            // Draw text blinking with scale
            double time = gameTime.TotalGameTime.TotalSeconds;
            // Adding one to the sine keeps pulsate between 0 and 2, so the glyph scale swings
            // between 0.5 and 0.6 about once every 1.05 seconds (2π/6).
            float pulsate = (float)Math.Sin(time * 6) + 1;
            float scale = 0.5f + pulsate * 0.05f; 
            float scaleSmall = 0.75f; 
            Vector2 viewportCenter = viewportSize / 2;
            float y = viewportCenter.Y + backTexture.Height / 2;

            Vector2 textPosition, textOrigin;
            Color buttonColor = new Color(255, 255, 255, TransitionAlpha);
            SpriteFont fontButtons = ScreenManager.FontButtons;

            spriteBatch.Begin();


            float p_height = 40;

            //TOUCH RIGHT
            textPosition = new Vector2(safe_rect.Left + 100, y);

            // Both the glyph and Continue are centred on this X, 100 pixels in from the right edge
            // of the safe area.
            textPosition.X = viewport.TitleSafeArea.Right - 100;

            // Using half the glyph's measured size as the origin centres the glyph on textPosition
            // at any scale.
            textOrigin = fontButtons.MeasureString("'") / 2f;
            // The glyph sits 40 pixels plus a quarter of its height above the safe-area bottom.
            // Continue goes 40 pixels lower, a quarter glyph height above that bottom.
            textPosition.Y = safe_rect.Bottom - (p_height) - (textOrigin.Y / 2);


            spriteBatch.DrawString(fontButtons, "'",
                                   textPosition, buttonColor, 0,
                                   textOrigin, scale, SpriteEffects.None, 0);

            line = "Continue";
            // The origin is half the unscaled text size, so at 0.75 scale the label stays centred
            // on the same X as the glyph above it.
            textOrigin = font.MeasureString(line) / 2f;
            textPosition.Y = textPosition.Y + (p_height);
            spriteBatch.DrawString(font, line, textPosition + Vector2.One, new Color(0, 0, 0, TransitionAlpha),
                                   0, textOrigin, scaleSmall, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, line, textPosition, buttonColor, 0,
                                   textOrigin, scaleSmall, SpriteEffects.None, 0);


            spriteBatch.End();
        }
    }
}
