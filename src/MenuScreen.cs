using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace TalbeNor
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Index into menuEntries. It wraps at both ends and is meaningful only when the list is
        /// non-empty.
        /// </summary>
        protected int selectedEntry = 0;
        protected string menuTitle;

        /// <summary>
        /// All three flags default to true. Subclasses change them after this constructor runs.
        /// </summary>
        protected bool m_bShowMenuTitle;
        protected bool m_bBackButtonEnabled;
        protected bool m_bShowPurchase;

        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }
        
        protected List<MenuEntry> menuEntries = new List<MenuEntry>();

        #endregion

        #region Construction

        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            m_bShowMenuTitle = true;
            m_bBackButtonEnabled = true;
            m_bShowPurchase = true;
            
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion

        #region Handle Input
        
        /// <summary>
        /// Process input, handle up/down and select
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Move to the previous menu entry?
            if (menuEntries.Count > 0)
            {
                if (input.IsMenuUp(ControllingPlayer))
                {
                    ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionChange");

                    selectedEntry--;

                    // Wraps from the first entry to the last. With 3 entries, 0 moves to 2.
                    if (selectedEntry < 0)
                        selectedEntry = menuEntries.Count - 1;
                }

                // Move to the next menu entry?
                if (input.IsMenuDown(ControllingPlayer))
                {
                    ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionChange");

                    selectedEntry++;

                    // Wraps from the last entry back to 0.
                    if (selectedEntry >= menuEntries.Count)
                        selectedEntry = 0;
                }
            }

            // Select takes priority over cancel. The purchase button is checked only when neither
            // happened this frame.
            PlayerIndex playerIndex;

            // Accept or cancel the menu?
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Select on an empty menu does nothing.
                if (menuEntries.Count > 0)
                {                
                    OnSelectEntry(selectedEntry, playerIndex);
                }
            }

           else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
                return;
            }
            
            else if (m_bShowPurchase == true)
            {
                // Null player index accepts the X button from any controller, not just
                // ControllingPlayer.
                if (input.IsNewButtonPress(Buttons.X, null, out playerIndex))
                {
                    // If the game is in the Trial mode, show the Marketplace
                    try
                    {                    
                        // The marketplace opens only in trial mode. Any exception from these Guide
                        // calls is shown as a sign-in prompt.
                        if (Guide.IsTrialMode)
                        {
                            Guide.ShowMarketplace(playerIndex);
                        }
                    }
                    catch
                    {
                        string message = "Sign In with a LIVE profile\n to purchase the game.";

                        MessageBoxScreen messageBox = new MessageBoxScreen(message, true, false);

                        ScreenManager.AddScreen(messageBox, ControllingPlayer);
                    }
                }
            }
        }

        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionSelect");
            
            menuEntries[selectedEntry].OnSelectEntry(playerIndex);
        }

        protected virtual void OnPurchase(PlayerIndex playerIndex)
        {
        }

        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            // With the back button disabled, cancel does nothing: no sound and no exit.
            if (m_bBackButtonEnabled == true)
            {
                ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionSelect");

                ExitScreen();
            }
        }

        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Only the active screen highlights an entry, so a covered menu shows none
                // selected.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // Entries start 100 px left of centre and one third down plus 120 px.
            Vector2 position = new Vector2(viewport.Width / 2 - 100, viewport.Height / 3 + 120);
            // TransitionPosition runs from 1 (off screen) to 0 (in place). Squaring eases the
            // motion: at 0.5 the offset is 0.25.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // Slides in from the left by up to 256 px and out to the right by up to 512 px. At
            // offset 0.25 that is 64 px or 128 px.
            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            spriteBatch.Begin();

            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry);

                menuEntry.Draw(this, position, isSelected, gameTime);

                // Each entry advances the next by its own height, so entries may differ in size.
                position.Y += menuEntry.GetHeight(this);
            }

            // Make the menu title slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            if (m_bShowMenuTitle == true)
            {
                Vector2 titlePosition = new Vector2(viewport.Width / 2, viewport.Height / 3 + 50);
                // Half the measured size centres the title on titlePosition.
                Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
                Color titleColor = new Color(255, 255, 255, TransitionAlpha);
                Color titleColorBorder = new Color(0, 0, 0, TransitionAlpha);

                float titleScale = 1.25f;

                // The title rises by up to 100 px during transitions.
                titlePosition.Y -= transitionOffset * 100;

                // The black copy is drawn first with its origin shifted by one, so it shows one
                // pixel down-right behind the white text.
                spriteBatch.DrawString(font, menuTitle, titlePosition, titleColorBorder,0, titleOrigin-Vector2.One, titleScale, SpriteEffects.None, 0);
                spriteBatch.DrawString(font, menuTitle, titlePosition, titleColor,0, titleOrigin, titleScale, SpriteEffects.None, 0);
            }

            spriteBatch.End();

            // Button prompts show only while active or exiting, so they are hidden while another
            // screen covers this one.
            if ((IsExiting == true) || (IsActive))
            {
                // Draw the buttons for back and select features
                DrawButtons(transitionOffset, spriteBatch, gameTime);
            }
        }

        #endregion

        #region Draw Buttons

        public void DrawButtons(float fTransitionOffset, SpriteBatch spriteBatch, GameTime gameTime)        
        {
            SpriteFont fontButtons = ScreenManager.FontButtons;
            SpriteFont font = ScreenManager.Font;
             Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

             // Pulsate the size of the controller buttons.
            double time = gameTime.TotalGameTime.TotalSeconds;
            Rectangle tSafeArea = viewport.TitleSafeArea;
            // pulsate ranges 0 to 2, giving scale 0.5 to 0.6 with a period of about 1.05 s (2π /
            // 6).
            float pulsate = (float)Math.Sin(time * 6) + 1;
            // Measured from the title-safe area so prompts stay visible on screens that crop the
            // edges.
            float fMessagePosition = tSafeArea.Bottom - 100;
            float scale = 0.5f + pulsate * 0.05f;
            float scaleSmall = 0.75f;
            Vector2 origin;

            Color color = new Color(255, 255, 255, TransitionAlpha);
            spriteBatch.Begin();

            //Draw the back button - if applicable
            float fLabelOffset = 40;
            // Prompts drop by up to 100 px during transitions.
            Vector2 vPosition = new Vector2(tSafeArea.Left+100, fMessagePosition+(fTransitionOffset * 100));
            if (m_bBackButtonEnabled == true)
            {               
                origin = fontButtons.MeasureString(")") / 2;
                spriteBatch.DrawString(fontButtons, ")", vPosition, color, 0, origin, scale, SpriteEffects.None, 0);

                origin = font.MeasureString("Back") / 2;

                // Each label sits 40 px below its button glyph.
                vPosition.Y += fLabelOffset;
                spriteBatch.DrawString(font, "Back", vPosition + Vector2.One, new Color(0, 0, 0, TransitionAlpha), 0, origin, scaleSmall, SpriteEffects.None, 0);
                spriteBatch.DrawString(font, "Back", vPosition, color, 0, origin, scaleSmall, SpriteEffects.None, 0);
            }

            // Draw the select button - if we have entries (if we don't have entries there is nothing to select)
            if (menuEntries.Count > 0)
            {
                // Draw the select button
                vPosition.X = tSafeArea.Right - 100;
                // Y is reset because the back-button branch may already have moved it down.
                vPosition.Y = fMessagePosition+(fTransitionOffset * 100);

                origin = fontButtons.MeasureString("'") / 2f;
                spriteBatch.DrawString(fontButtons, "'", vPosition, color, 0, origin, scale, SpriteEffects.None, 0);

                origin = font.MeasureString("Select") / 2;

                vPosition.Y += fLabelOffset;
                spriteBatch.DrawString(font, "Select", vPosition + Vector2.One, new Color(0, 0, 0, TransitionAlpha), 0, origin, scaleSmall, SpriteEffects.None, 0);
                spriteBatch.DrawString(font, "Select", vPosition, color, 0, origin, scaleSmall, SpriteEffects.None, 0);
            }

            // Draw "Get Full Game" message if in trial mode
            if ((m_bShowPurchase) && (Guide.IsTrialMode))
            {
                string message = "Get Full Game";
                // Centred horizontally and placed from the title-safe bottom. It does not slide
                // with the transition offset.
                vPosition.X = (float)viewport.Width / 2.0f;

                // Ensure enough room for the listing
                origin = fontButtons.MeasureString("&") / 2f;
                vPosition.Y = viewport.TitleSafeArea.Bottom - fLabelOffset - (origin.Y / 2.0f);

                spriteBatch.DrawString(fontButtons, "&", vPosition, color, 0, origin, scale, SpriteEffects.None, 0);

                origin = font.MeasureString(message) / 2f;
                vPosition.Y = vPosition.Y + fLabelOffset;

                spriteBatch.DrawString(font, message, vPosition + Vector2.One, new Color(0, 0, 0, TransitionAlpha), 0, origin, scaleSmall, SpriteEffects.None, 0);
                spriteBatch.DrawString(font, message, vPosition, color, 0, origin, scaleSmall, SpriteEffects.None, 0);
            }

            spriteBatch.End();
        }
        #endregion
    }
}
