/*
 * Draws a paged online high-score table, ten rows per page, and lets the controlling player flip
 * pages with the left thumbstick. Every Draw call fetches the global scores again and recomputes
 * the score and page counts. HandleInput clamps the current page against the page count that the
 * most recent Draw computed. Rows whose gamer tag matches a signed-in gamer are tinted orange if
 * that gamer may join online sessions and violet otherwise, while other rows stay black. When no
 * scores come back, only a centred prompt is shown.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace TalbeNor
{
    /// <summary>
    /// Online High Scores board - uses the global boards to pull scores
    /// from and lists the score together with the name. A shading is applied
    /// if the user is a local player, and if he's a signed in, privileged 
    /// player (i.e. not a guest!)
    /// </summary>
    class HighScoresMenuScreen : MenuScreen
    {
        #region Member Variables
        /// <summary>
        /// Entry count returned by the latest GetHighscores call; stays 0 until Draw first runs.
        /// </summary>
        private int m_iNumScores;
        /// <summary>
        /// Zero-based page index, kept between 0 and m_iNumPages - 1 by HandleInput.
        /// </summary>
        private int m_iCurrentPage;
        /// <summary>
        /// Starts at 1 so the page clamp in HandleInput already holds before the first Draw has
        /// counted the scores.
        /// </summary>
        private int m_iNumPages;
        /// <summary>
        /// Backdrop image behind the table; it is null until LoadContent has run.
        /// </summary>
        private Texture2D m_Table;
        #endregion

        #region Initializer
        /// <summary>
        /// Constructor fills in menu text.
        /// </summary>
        public HighScoresMenuScreen()
            : base("Online Hall of Fame")
        {
            m_bShowPurchase = true;
            m_iNumScores = 0;
            m_iCurrentPage = 0;
            m_iNumPages = 1;
            m_Table = null;
        }

        /// <summary>
        /// Loads the UI wing in the back
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            m_Table = ScreenManager.Game.Content.Load<Texture2D>("Images\\popup_big");
        }
        #endregion

        #region Events - Controls for Standard Menu Selections
        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            PlayerIndex player;
            // The cue plays on every press, even at the last page; the index is bumped first and
            // then pulled back, so with 3 pages a press on page index 2 leaves it at 2.
            if(input.IsNewButtonPress(Buttons.LeftThumbstickRight, ControllingPlayer, out player))
            {
                ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionChange");
                m_iCurrentPage++;
                if (m_iCurrentPage > m_iNumPages - 1)
                    m_iCurrentPage = m_iNumPages - 1;
            }
            // Mirror of the forward case: decrement, then clamp at the first page.
            if(input.IsNewButtonPress(Buttons.LeftThumbstickLeft, ControllingPlayer, out player))
            {
                ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionChange");
                m_iCurrentPage--;
                if (m_iCurrentPage < 0)
                    m_iCurrentPage = 0;
            }
        }

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                    bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        #endregion

        #region Draw
        /// <summary>
        /// Draws the menu by listing the entries of a score board. Number is score index, then the gamertag, followed
        /// by the numerical score and the level at which the player arrived at that score.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.FontSmall;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle titleSafeArea = viewport.TitleSafeArea;

            spriteBatch.Begin();

            Color textColor = new Color(Color.Black, TransitionAlpha);

            string message;

            // Anchor of the table: 280 left of the safe-area centre and 240 below its top. The
            // backdrop is drawn 80 further left and 10 higher.
            Vector2 pos = new Vector2(titleSafeArea.Center.X - 280, titleSafeArea.Top + 240);
            spriteBatch.Draw(m_Table, new Vector2(pos.X - 80, pos.Y - 10), new Color(Color.White, TransitionAlpha));

            // GetHighscores fills this array and returns how many entries it wrote; only indices
            // below that count are read.
            Highscore[] aHighscores = new Highscore[3000];

            // Number of entries in high score list
            m_iNumScores = HighscoreComponent.Global.GetHighscores(aHighscores);
            // Ceiling division by ten rows per page. 25 scores give 1 + 24/10 = 3 pages, and 10
            // scores give 1 page. With 0 scores, C# integer division truncates -1/10 to 0, so the
            // count is still 1.
            m_iNumPages = 1 + (m_iNumScores - 1) / 10;

            // Highlighted group for score titles
            textColor = new Color(Color.Yellow, TransitionAlpha);
            Color shadowColor = new Color(Color.Black, TransitionAlpha);
            // Column headers are drawn only when there is at least one score. Each string is drawn
            // twice, a one-pixel-offset shadow first and then the text.
            if (m_iNumScores > 0)
            {
                Vector2 titlepos = pos + Vector2.UnitX * 40.0f;
                spriteBatch.DrawString(font, "Player", titlepos + Vector2.One, shadowColor);
                spriteBatch.DrawString(font, "Player", titlepos, textColor);
                spriteBatch.DrawString(font, "Score", titlepos + Vector2.UnitX * (320.0f) + Vector2.One, shadowColor);
                spriteBatch.DrawString(font, "Score", titlepos + Vector2.UnitX * (320.0f), textColor);
                spriteBatch.DrawString(font, "Level", titlepos + Vector2.UnitX * 450.0f + Vector2.One, shadowColor);
                spriteBatch.DrawString(font, "Level", titlepos + Vector2.UnitX * 450.0f, textColor);
            }
            // First data row sits 40 below the header row.
            pos += Vector2.UnitY * 40.0f;
            // The slice end is clamped to the score count: with 25 scores on page index 2, first
            // is 20 and last is 30, then 30 - (30 - 25) = 25, so rows 20 to 24 are drawn.
            int iFirstScore = m_iCurrentPage * 10, iLastScore = iFirstScore + 10;
            if (iLastScore > m_iNumScores)
                iLastScore = (iFirstScore + 10) - (iLastScore - m_iNumScores);
            for (int i = iFirstScore; i < iLastScore; i++)
            {
                // Defaults for a row with no local match: black text on a white shadow.
                shadowColor = new Color(Color.White, TransitionAlpha);
                message = aHighscores[i].Gamer;
                textColor = new Color(Color.Black, TransitionAlpha);
                bool bFound = false;
                // Search stops at the first signed-in gamer whose tag equals the row's name.
                for (int j = 0; !bFound && j < Gamer.SignedInGamers.Count; j++)
                {
                    if (Gamer.SignedInGamers[j].Gamertag == message)
                    {
                        bFound = true;
                        if (Gamer.SignedInGamers[j].Privileges.AllowOnlineSessions)
                        {
                            textColor = new Color(Color.Orange, TransitionAlpha);
                        }
                        else
                        {
                            textColor = new Color(Color.Violet, TransitionAlpha);
                        }
                    }
                    shadowColor = new Color(Color.Black, TransitionAlpha);
                }
                // Rank is one-based, so the entry at index 0 shows as 1.
                message = (i + 1).ToString();
                // Subtracting the measured width right-aligns the rank so its right edge sits 20
                // to the right of the row start. Score and level use the same scheme with right
                // edges at 430 and 520.
                spriteBatch.DrawString(font, message, pos + Vector2.UnitX * (20.0f - font.MeasureString(message).X) + Vector2.One, shadowColor);
                spriteBatch.DrawString(font, message, pos + Vector2.UnitX * (20.0f - font.MeasureString(message).X), textColor);

                message = aHighscores[i].Gamer;
                spriteBatch.DrawString(font, message, pos + Vector2.UnitX * (40.0f) + Vector2.One, shadowColor);
                spriteBatch.DrawString(font, message, pos + Vector2.UnitX * (40.0f), textColor);

                message = aHighscores[i].Score.ToString();
                spriteBatch.DrawString(font, message, pos + Vector2.UnitX * (430.0f - font.MeasureString(message).X) + Vector2.One, shadowColor);
                spriteBatch.DrawString(font, message, pos + Vector2.UnitX * (430.0f - font.MeasureString(message).X), textColor);

                message = aHighscores[i].Level.ToString();
                spriteBatch.DrawString(font, message, pos + Vector2.UnitX * (520.0f - font.MeasureString(message).X) + Vector2.One, shadowColor);
                spriteBatch.DrawString(font, message, pos + Vector2.UnitX * (520.0f - font.MeasureString(message).X), textColor);

                // Rows are spaced 20 apart vertically.
                pos += Vector2.UnitY * 20.0f;
            }
            if (m_iNumScores > 0)
            {
                // Page indicator near the bottom, right-aligned to 540 past the anchor.
                pos = new Vector2(titleSafeArea.Center.X - 280, titleSafeArea.Top + 500);
                message = "";
                // Arrows show which directions still have pages: page 1 of 3 reads "> 1/3", and
                // page 2 of 3 reads "< > 2/3".
                if (m_iCurrentPage > 0)
                    message += "< ";
                if (m_iCurrentPage < m_iNumPages - 1)
                    message += "> ";
                message = message + (m_iCurrentPage + 1).ToString() + "/" + m_iNumPages.ToString();
                textColor = new Color(Color.Black, TransitionAlpha);
                shadowColor = new Color(Color.White, TransitionAlpha);
                spriteBatch.DrawString(font, message, pos + Vector2.UnitX * (540.0f - font.MeasureString(message).X) + Vector2.One, shadowColor);
                spriteBatch.DrawString(font, message, pos + Vector2.UnitX * (540.0f - font.MeasureString(message).X), textColor);
            }
            else
            {
                // Empty-board prompt, centred horizontally and vertically in the title-safe area
                // with a one-pixel black shadow.
                message = "Play Online and reach the High Score!";
                spriteBatch.DrawString(font, message,
                    new Vector2(titleSafeArea.Center.X - font.MeasureString(message).X / 2, titleSafeArea.Center.Y) + Vector2.One,
                    new Color(Color.Black, TransitionAlpha));
                spriteBatch.DrawString(font, message,
                    new Vector2(titleSafeArea.Center.X - font.MeasureString(message).X / 2, titleSafeArea.Center.Y),
                    new Color(Color.Gold, TransitionAlpha));
            }
            spriteBatch.End();
            // The base draw runs after this batch has ended, so whatever it draws lands on top of
            // the table.
            base.Draw(gameTime);
        }
        #endregion
    }
}
