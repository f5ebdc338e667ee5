using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


namespace TalbeNor
{
    /// <summary>
    /// Popup screen that shows a message with an Ok button and, unless onlyAccept is set, a Cancel
    /// button. It can also pause the game while it is open.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        string message;
        Texture2D backTexture;

        bool m_bOnlyAccept;
        bool m_bForcePause;
        bool m_bPreviouslyPaused;
        #endregion

        #region Events

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion


        #region Initialization


        /// <summary>
        /// Shows both buttons and leaves the pause state alone.
        /// </summary>
        public MessageBoxScreen(string message)
            :this(message, false, false)
        {
        }

        /// <summary>
        /// onlyAccept only changes what Draw shows. HandleInput still raises Cancelled on a cancel
        /// press.
        /// </summary>
        public MessageBoxScreen(string message, bool onlyAccept, bool bForcePause) : base()
        {
            m_bOnlyAccept = onlyAccept;
            m_bForcePause = bForcePause;
            this.message = message;
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }


        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MessageBoxScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            backTexture = content.Load<Texture2D>("Images\\popup_small");

	    // Records the pause state before forcing a pause, so leaving the box can tell whether it
	    // may unpause.
	    m_bPreviouslyPaused = this.ScreenManager.Paused;

            // An existing pause is never cleared here. With bForcePause false this writes false
            // over false.
            if(!this.ScreenManager.Paused)
                this.ScreenManager.Paused = m_bForcePause;
        }
        #endregion
        #region Handle Input


        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted and
            // Cancelled events, so they can tell which player triggered them.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));
                // Unpauses only if the game was not paused when the box opened. The handler above
                // runs first, so it still sees the forced pause.
                if (!m_bPreviouslyPaused)
   	            this.ScreenManager.Paused = m_bPreviouslyPaused;
                this.ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Raise the cancelled event, then exit the message box.
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));
                // Same rule as on accept: a pause that existed before the box opened survives it.
                if (!m_bPreviouslyPaused)
                    this.ScreenManager.Paused = m_bPreviouslyPaused;
                this.ExitScreen();
            }
        }

        #endregion


        #region Draw


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            // Dims the screens behind to two thirds of the transition alpha, so they stay visible.
            // At full alpha 255 this is 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(message);
            // Centers the text. For example, a 1280x720 viewport with 400x40 text gives (440,
            // 340).
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // Fade the text to match the fading background.
            Color fontColor = new Color(0, 0, 0, TransitionAlpha);
		Color shadowColor = new Color(255, 255, 255, TransitionAlpha);
            Color textureColor = new Color(Color.White, TransitionAlpha);

            spriteBatch.Begin();

            // Draw the popup
            spriteBatch.Draw(backTexture, (viewportSize / 2) - new Vector2(backTexture.Width, backTexture.Height) / 2, textureColor);
            // A white copy one pixel down and right is drawn first, so the black text on top gets
            // a light shadow.
            spriteBatch.DrawString(font, message, textPosition + Vector2.One, shadowColor);            
            spriteBatch.DrawString(font, message, textPosition, fontColor);
            
           

            spriteBatch.End();

            //DRAW BUTTONS
            double time = gameTime.TotalGameTime.TotalSeconds;


            // The popup is centered, so this is the Y of its bottom edge, where the buttons sit.
            float posY = viewportSize.Y / 2 + backTexture.Height/2;
            // pulsate runs 0..2, so the icon scale runs 0.5..0.6. The period is 2π/6, about 1.05
            // s.
            float pulsate = (float)Math.Sin(time * 6) + 1;
            float scale = 0.5f + pulsate * 0.05f;
            float scaleFont = 0.75f;
            Vector2 origin;

            Color color = new Color(255, 255, 255, TransitionAlpha);
            Vector2 position;

            SpriteFont fontButtons = this.ScreenManager.FontButtons;

            spriteBatch.Begin();

            // Each label sits 40 px below its icon.
            float yOffset = 40;
            // Draw back arrow
            position = new Vector2(viewport.TitleSafeArea.Left + 100, posY);
            string str = "";
            if (!m_bOnlyAccept)
            {
                str = "Cancel";
                // The Cancel icon is centered on the popup's left edge and Ok on its right edge.
                position.X = viewportSize.X / 2 - backTexture.Width / 2;
                // An origin of half the measured size centers the glyph on position at any scale.
                origin = fontButtons.MeasureString(")") / 2;
                spriteBatch.DrawString(fontButtons, ")", position, color,
                                        0, origin, scale, SpriteEffects.None, 0);
                origin = font.MeasureString(str) / 2;
                position.Y = position.Y + yOffset;
                // Black copy one pixel offset as a shadow, drawn before the white label.
                spriteBatch.DrawString(font, str, position + Vector2.One,
                                    new Color(0, 0, 0, TransitionAlpha), 0, origin, scaleFont,
                                    SpriteEffects.None, 0);
                spriteBatch.DrawString(font, str, position, color, 0, origin, scaleFont,
                                    SpriteEffects.None, 0);
            }

            // Draw tick
            str = "Ok";
            position.X = viewportSize.X / 2 + backTexture.Width / 2;
            // Resets Y, because the Cancel branch moved it down by yOffset.
            position.Y = posY;

            origin = fontButtons.MeasureString("'") / 2;
            spriteBatch.DrawString(fontButtons, "'", position, color,
                                    0, origin, scale, SpriteEffects.None, 0);
            origin = font.MeasureString(str) / 2;
            position.Y = position.Y + yOffset;
            spriteBatch.DrawString(font, str, position + Vector2.One,
                                new Color(0, 0, 0, TransitionAlpha), 0, origin, scaleFont,
                                SpriteEffects.None, 0);
            spriteBatch.DrawString(font, str, position, color, 0, origin, scaleFont,
                                SpriteEffects.None, 0);
            
            spriteBatch.End();
        }


        #endregion
    }
}
