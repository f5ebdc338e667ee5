#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace TalbeNor
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains a stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// top most screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        SpriteBatch spriteBatch;

        SpriteFont fontBig;
        SpriteFont font;
        SpriteFont fontSmall;
        SpriteFont fontButtons;
        Texture2D blankTexture;

        bool isInitialized;
        bool traceEnabled;

        public AudioEngine m_AudioEngine;
        public SoundBank m_SoundBankInterface;
        public WaveBank m_WaveBankInterface;
        public SoundBank m_SoundBankGameplay;
        public WaveBank m_WaveBankGameplay;
        public Song m_MenuSong;
        public Song m_GameplaySong;
        /// <summary>
        /// Update starts this song once, only while m_bSongStarted is false, so switching songs
        /// means setting both fields.
        /// </summary>
        public Song m_SelectedSong;
        public bool m_bSongStarted;
        /// <summary>
        /// This flag is set in the constructor. Update clears it only once the Guide is closed and
        /// more than 4 seconds of game time have passed.
        /// </summary>
        private bool m_bWaitingForStart;
        private bool m_bRenderBackground;
        private bool m_bPaused;

        // Add stereo support
        public Avatar m_Avatar;
        private bool m_bStereo;
        private ECameraStereoFormat m_eStereoFormat;
        private Color m_ClearColor;
        private RenderTarget2D m_RenderTarget1;	// Left OR Combined
        private RenderTarget2D m_RenderTarget2;	// Right
        private Effect m_EffectCombineAnaglyph;
        private Effect m_EffectCombineHInterlace;
        private Effect m_EffectCombineVInterlace;
        private Effect m_EffectCombineLeftRight;
        private Effect m_EffectCombineUpDown;
        private Effect m_EffectCombineCheckerboard;
        private PresentationParameters m_PP;
        #endregion

        public bool RenderBackground
        {
            get { return m_bRenderBackground; }
            set { m_bRenderBackground = value; }
        }
        public bool Paused
        {
            get { return m_bPaused; }
            set { m_bPaused = value; }
        }
        public Color ClearColor
        {
            get { return m_ClearColor; }
            set { m_ClearColor = value; }
        }
        /// <summary>
        /// A default SpriteBatch shared by all the screens. This saves
        /// each screen having to bother creating their own local instance.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public SpriteFont Font
        {
            get { return font; }
        }
        public SpriteFont FontSmall
        {
            get { return fontSmall; }
        }
        public SpriteFont FontBig
        {
            get { return fontBig; }
        }
        public SpriteFont FontButtons
        {
            get { return fontButtons; }
        }
        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }

        /// <summary>
        /// List order is draw order. The last entry is the topmost screen, and Update visits it
        /// first.
        /// </summary>
        List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// This scratch copy is refilled every Update, so screens can be added or removed while the
        /// stack is being updated.
        /// </summary>
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        InputState input = new InputState();

        #region Initialization

        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager(Game game)
            : base(game)
        {
            m_bWaitingForStart = true;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            ContentManager content = Game.Content;

            spriteBatch = new SpriteBatch(GraphicsDevice);
            fontBig = content.Load<SpriteFont>("Fonts\\FontGameBig");
            font = content.Load<SpriteFont>("Fonts\\FontGame");
            fontSmall = content.Load<SpriteFont>("Fonts\\FontGameSmall");
            fontButtons = content.Load<SpriteFont>("Images\\Buttons\\xboxControllerSpriteFont");
            blankTexture = content.Load<Texture2D>("Images\\blank");


            // The XACT engine and banks load from file paths relative to the working directory,
            // not through Game.Content. Both bank pairs share this one engine.
            m_AudioEngine = new AudioEngine(@"Content\Audio\AvatarFeverFly.xgs");
            m_WaveBankInterface = new WaveBank(m_AudioEngine, @"Content\Audio\Interface.xwb");
            m_SoundBankInterface = new SoundBank(m_AudioEngine, @"Content\Audio\Interface.xsb");
            
            m_WaveBankGameplay = new WaveBank(m_AudioEngine, @"Content\Audio\Gameplay.xwb");
            m_SoundBankGameplay = new SoundBank(m_AudioEngine, @"Content\Audio\Gameplay.xsb");

            m_MenuSong = content.Load<Song>(@"Audio\menu");
            m_GameplaySong = content.Load<Song>(@"Audio\supertema");
            m_SelectedSong = null;
            m_bSongStarted = false;
            // Songs loop until another Play or Stop call.
            MediaPlayer.IsRepeating = true;

            m_ClearColor = Color.SkyBlue;
            GraphicsDevice l_GraphicsDevice = Game.GraphicsDevice;
            m_PP = l_GraphicsDevice.PresentationParameters;
            int nBackBufferWidth = m_PP.BackBufferWidth;
            int nBackBufferHeight = m_PP.BackBufferHeight;
            SurfaceFormat backBufferFormat = m_PP.BackBufferFormat;
            // Both targets have the back-buffer size and multisample settings so the device's
            // depth buffer can be used with them. PreserveContents keeps each target's image when
            // the device switches to another target.
            m_RenderTarget1 = new RenderTarget2D(l_GraphicsDevice, nBackBufferWidth, nBackBufferHeight, 1, SurfaceFormat.Color,
                                                    m_PP.MultiSampleType, m_PP.MultiSampleQuality, RenderTargetUsage.PreserveContents);
            m_RenderTarget1.Name = "Left or null RenderTarget";
            m_RenderTarget2 = new RenderTarget2D(l_GraphicsDevice, nBackBufferWidth, nBackBufferHeight, 1, SurfaceFormat.Color,
                                                    m_PP.MultiSampleType, m_PP.MultiSampleQuality, RenderTargetUsage.PreserveContents);
            m_RenderTarget2.Name = "Right RenderTarget";
            m_EffectCombineAnaglyph = Game.Content.Load<Effect>("Stereo/Combine");
            m_EffectCombineHInterlace = Game.Content.Load<Effect>("Stereo/HInterlace");
            m_EffectCombineVInterlace = Game.Content.Load<Effect>("Stereo/VInterlace");
            m_EffectCombineLeftRight = Game.Content.Load<Effect>("Stereo/LeftRight");
            m_EffectCombineUpDown = Game.Content.Load<Effect>("Stereo/UpDown");
            m_EffectCombineCheckerboard = Game.Content.Load<Effect>("Stereo/Checkerboard");


            // From here on, AddScreen loads a new screen's content at once. Screens added earlier
            // load theirs in the loop below.
            isInitialized = true;


            // Stereo starts off. The format only takes effect after SetStereo(true).
            m_bStereo = false;
            m_eStereoFormat = ECameraStereoFormat.STEREO_ANAGLYPH;

            // Tell each of the screens to load their content.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }

            // Signed-in Gamer sign-out handler
            Microsoft.Xna.Framework.GamerServices.SignedInGamer.SignedOut +=
                new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);

            Paused = false;

            m_Avatar = null;

            m_bRenderBackground = false;
        }

        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            m_RenderTarget1.Dispose();
            m_RenderTarget2.Dispose();

            m_EffectCombineAnaglyph.Dispose();
            m_EffectCombineHInterlace.Dispose();
            m_EffectCombineVInterlace.Dispose();
            m_EffectCombineLeftRight.Dispose();
            m_EffectCombineUpDown.Dispose();
            m_EffectCombineCheckerboard.Dispose();

            spriteBatch.Dispose();

            // Tell each of the screens to unload their content.
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }

            // The screens' game modes hold the banks, so they go after the screens.
            m_SoundBankInterface.Dispose();
            m_WaveBankInterface.Dispose();
            m_SoundBankGameplay.Dispose();
            m_WaveBankGameplay.Dispose();
            m_AudioEngine.Dispose();

            // Signed-in Gamer sign-out handler
            Microsoft.Xna.Framework.GamerServices.SignedInGamer.SignedOut -=
                new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
        }

        /// <summary>
        /// This builds a one-based label, so PlayerIndex.Two gives "Player 2".
        /// </summary>
        public virtual void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            PlayerIndex index = e.Gamer.PlayerIndex;
            String strMessage = "Player " + ((int)index + 1).ToString();
        }

        public void SetStereo(bool bStereo)
        {
            m_bStereo = bStereo;
        }
        public bool GetStereo()
        {
            return m_bStereo;
        }

        public void SetNextStereoFormat()
        {
            // Advance to the next format.
            m_eStereoFormat += 1;

            // Wrap around if we reach the end of the enumeration.
            if (m_eStereoFormat >= ECameraStereoFormat.STEREO_MAX_FORMATS)
                m_eStereoFormat = ECameraStereoFormat.STEREO_ANAGLYPH;
        }

        public ECameraStereoFormat GetStereoFormat()
        {
            return m_eStereoFormat;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (m_bWaitingForStart)
            {
                if (!Guide.IsVisible)
                {
                    if (gameTime.TotalGameTime.TotalSeconds > 4)
                    {
                        m_bWaitingForStart = false;
                    }
                }
            }

            // Read the keyboard and gamepad.
            input.Update();

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // When the game window is inactive, updating starts as if focus is elsewhere, so no
            // screen gets HandleInput this frame.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Only TransitionOn or Active screens take input or cover the screens below them.
                // Screens transitioning off or hidden are passed over.
                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);

                        // Screens lower in the stack still update, but they see
                        // otherScreenHasFocus as true.
                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            // Print debug trace?
            if (traceEnabled)
                TraceScreens();

            // While m_SelectedSong is null, this check repeats every frame until a song is chosen.
            if (!m_bSongStarted)
            {
                if (m_SelectedSong != null)
                {
                    MediaPlayer.Play(m_SelectedSong);
                    m_bSongStarted = true;
                }
            }

            // XACT needs this call every frame so cues keep playing and advancing.
            m_AudioEngine.Update();
        }


        /// <summary>
        /// Prints a list of all the screens, for debugging.
        /// </summary>
        void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);

            System.Diagnostics.Trace.WriteLine(string.Join(", ", screenNames.ToArray()));
        }


        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Both paths draw the screens into render targets first and then copy the result to
            // the back buffer, so screens never draw to the back buffer directly.
            if (m_bStereo)
            {
                GraphicsDevice l_Device = Game.GraphicsDevice;

                // The left eye goes into target 1 and the right eye into target 2. Every
                // non-hidden screen draws once per eye, bottom of the stack first.
                l_Device.SetRenderTarget(0, m_RenderTarget1);
                l_Device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, m_ClearColor, 1.0f, 0);

                foreach (GameScreen screen in screens)
                {
                    if (screen.ScreenState != ScreenState.Hidden)
                        screen.Draw(gameTime, ECameraStereoPass.STEREO_PASS_LEFT);
                }

                l_Device.SetRenderTarget(0, m_RenderTarget2);
                l_Device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, m_ClearColor, 1.0f, 0);

                foreach (GameScreen screen in screens)
                {
                    if (screen.ScreenState != ScreenState.Hidden)
                        screen.Draw(gameTime, ECameraStereoPass.STEREO_PASS_RIGHT);
                }

                // Then finally combine two buffers render targets to the back buffer. 
                l_Device.SetRenderTarget(0, null);
                // Switching the target to null resolves both targets, so GetTexture is read only
                // after that switch. The left image goes to sampler 1, and the right image is the
                // sprite texture.
                l_Device.Textures[1] = m_RenderTarget1.GetTexture();
                Effect currentEffect = null;

                // A format with no case here leaves currentEffect null.
                switch (m_eStereoFormat)
                {
                    case ECameraStereoFormat.STEREO_ANAGLYPH:
                        currentEffect = m_EffectCombineAnaglyph;
                        break;
                    case ECameraStereoFormat.STEREO_HINTERLACED:
                        currentEffect = m_EffectCombineHInterlace;
                        break;
                    case ECameraStereoFormat.STEREO_VINTERLACED:
                        currentEffect = m_EffectCombineVInterlace;
                        break;
                    case ECameraStereoFormat.STEREO_LEFT_RIGHT:
                        currentEffect = m_EffectCombineLeftRight;
                        break;
                    case ECameraStereoFormat.STEREO_UP_DOWN:
                        currentEffect = m_EffectCombineUpDown;
                        break;
                    case ECameraStereoFormat.STEREO_CHECKERBOARD:
                        currentEffect = m_EffectCombineCheckerboard;
                        break;
                }
                // Every real format draws the combined quad. STEREO_MAX_FORMATS draws nothing, and
                // SetNextStereoFormat never leaves the value there.
                switch (m_eStereoFormat)
                {
                    case ECameraStereoFormat.STEREO_ANAGLYPH:
                    case ECameraStereoFormat.STEREO_LEFT_RIGHT:
                    case ECameraStereoFormat.STEREO_UP_DOWN:
                    case ECameraStereoFormat.STEREO_HINTERLACED:
                    case ECameraStereoFormat.STEREO_VINTERLACED:
                    case ECameraStereoFormat.STEREO_CHECKERBOARD:
                        {
                            // Combine the buffer into a single back buffer using texturing and a special shader.
                            // Draw a full-screen quad textured with render target at mid-depth.
                            // Use a custom effect for interlacing fields
                            DrawQuad(m_RenderTarget2.GetTexture(), currentEffect, ECameraStereoPass.STEREO_PASS_NONE, m_eStereoFormat);
                        }
                        break;
                }
            }
            else
            {
                GraphicsDevice l_Device = Game.GraphicsDevice;

                l_Device.SetRenderTarget(0, m_RenderTarget1);
                l_Device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, m_ClearColor, 1.0f, 0);

                foreach (GameScreen screen in screens)
                {
                    if (screen.ScreenState != ScreenState.Hidden)
                        screen.Draw(gameTime);
                }

                l_Device.SetRenderTarget(0, null);

                DrawQuad(m_RenderTarget1.GetTexture(), null, ECameraStereoPass.STEREO_PASS_NONE, m_eStereoFormat);
            }
        }

        /// <summary>
        /// This copies the texture opaquely to the current target. With an effect it is drawn at
        /// its own size from the top-left corner. Without one it is stretched to 1280x720, the
        /// back-buffer size Game1 requests.
        /// </summary>
        private void DrawQuad(Texture2D texture, Effect effect, ECameraStereoPass eStereo, ECameraStereoFormat eStereoFormat)
        {
            if (effect != null)
            {
                // Begin effect.
                effect.Begin();

                // Begin sprite drawing.
                // Pass the SaveStateMode enumeration to prevent the sprite batch code from messing with the effect's render states.
                spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.SaveState);

                // Render using effect's current technique.
                foreach (EffectPass effectPass in effect.CurrentTechnique.Passes)
                {
                    // Begin effect pass.
                    effectPass.Begin();

                    // Draw sprite.
                    spriteBatch.Draw(texture, Vector2.Zero, Color.White);

                    // End effect pass.
                    effectPass.End();
                }

                // End sprite drawing.
                spriteBatch.End();

                // End effect.
                effect.End();
            }
            else
            {
                Rectangle fullscreen = new Rectangle(0,0,1280,720);

                // Begin sprite drawing.
                spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.SaveState);

                // Draw sprite.
                spriteBatch.Draw(texture, fullscreen, Color.White);

                // End sprite drawing.
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            // The player, manager and exit flag are set before LoadContent so the screen can use
            // them while loading. A null player is stored as is.
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                screen.LoadContent();
            }

            // The screen is appended at the end, so it becomes topmost. The same screen added
            // twice is listed twice.
            screens.Add(screen);
        }


        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
                // Content is unloaded even if the screen is not in the list. In that case
                // List.Remove just returns false.
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // The screen is also dropped from this frame's pending updates, so a screen removed
            // during Update is not updated afterwards.
            screensToUpdate.Remove(screen);
        }


        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }


        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;
            spriteBatch.Begin();
            // alpha is cast to byte without a check: 0 leaves the image unchanged, 255 is fully
            // black, and 300 wraps to 44.
            spriteBatch.Draw(blankTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), new Color(0, 0, 0, (byte)alpha));
            spriteBatch.End();
        }
        #endregion
    }
}
