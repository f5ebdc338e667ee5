// Game1.cs

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
#endregion

namespace TalbeNor {
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game {
        GraphicsDeviceManager m_Graphics;
        SpriteBatch m_SpriteBatch;
        ScreenManager m_ScreenManager;

        public Game1()
            : base() {
            m_Graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            // 1280x720 matches the fixed rectangle DrawQuad uses without an effect. ScreenManager
            // sizes its render targets from the resulting back buffer.
            m_Graphics.PreferredBackBufferWidth = 1280;
            m_Graphics.PreferredBackBufferHeight = 720;
            m_Graphics.PreferMultiSampling = true;

            m_Graphics.ApplyChanges();


            m_ScreenManager = new ScreenManager(this);
            Components.Add(m_ScreenManager);

            // The splash screen is added before Initialize, so its content loads in
            // ScreenManager.LoadContent rather than in AddScreen.
            m_ScreenManager.AddScreen(new SplashScreen(m_Graphics), null);

            GamerServicesComponent l_GamerComponent = new GamerServicesComponent(this);
            Components.Add(l_GamerComponent);

            // Four fixed values in slots 0 to 3 are handed to HighscoreComponent together with the
            // name string.
            NetworkSessionProperties l_Properties = new NetworkSessionProperties();
            l_Properties[0] = 424242;
            l_Properties[1] = 272727;
            l_Properties[2] = 131313;
            l_Properties[3] = 797979;

            HighscoreComponent l_Highscores = new HighscoreComponent(this, l_Properties, "AvatarFly");            
            Components.Add(l_Highscores);
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize() {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent() {
            // Create a new SpriteBatch, which can be used to draw textures.
            m_SpriteBatch = new SpriteBatch(GraphicsDevice);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent() {
            m_SpriteBatch.Dispose();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime) {
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime) {
            // This clears the back buffer before the components draw. ScreenManager then draws
            // over it.
            GraphicsDevice.Clear(Color.SkyBlue);

            base.Draw(gameTime);
        }
    }
}
