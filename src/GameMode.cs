/*
 * Base game mode that builds and runs a 3D scene. Init must come first, because the constructor
 * leaves the world, camera, content and random source null. Init creates a private content manager
 * that shares the game's service provider and root folder, builds the world, sets up a waypoint
 * camera and a moving light, and adds three cloud layers. CreateEnvironment adds randomly placed
 * islands on request. Update turns the clouds and keeps them following the master entity before
 * updating the world, and End shuts the world down and disposes the mode's content.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace TalbeNor
{
    class GameMode
    {
        private Game m_Game;
        protected ContentManager m_Content;
        private GraphicsDeviceManager m_Graphics;
        protected Random m_Random;
        protected Viewport m_Viewport;
        protected SoundBank m_SoundBank;
        private SpriteFont m_GameFont;
        private SpriteFont m_GameFontSmall;

        private Texture2D m_SafeRect;

        /// <summary>
        /// Once set, CheckSignedPlayers returns false and IsDisconnected returns true.
        /// </summary>
        protected bool m_bPlayerSignChanged;

        protected World m_World;
        protected List<SceneObject> m_aIslands;
        /// <summary>
        /// Island X positions are drawn from -1024 up to, but not including, 1024.
        /// </summary>
        protected int m_iRadiusIslands;
        protected int m_iMaxNumIslands;
        protected List<SceneObject> m_aClouds;
        
        protected Camera m_Camera;
        protected ScreenManager m_ScreenManager;

        /// <summary>
        /// Entity whose Z position the cloud layers follow. While it is null, the clouds stay at Z
        /// = 0.
        /// </summary>
        protected Entity m_MasterEntity;

        public bool m_bShowGUI;

        public GameMode()
        {
            m_iRadiusIslands = 1024;
            m_iMaxNumIslands = 5;

            m_MasterEntity = null;

            m_bPlayerSignChanged = false;
            
            m_ScreenManager = null;
            m_Game = null;
            m_Graphics = null;
            m_Random = null;
            m_Content = null;
            m_GameFont = null;
            m_GameFontSmall = null;
            m_SoundBank = null;
            m_Camera = null;
            m_World = null;

            // Placeholder value until Init copies the graphics device's viewport.
            m_Viewport = new Viewport();

            m_aClouds = null;

            m_aIslands = null;
        }

        /// <summary>
        /// Mode initialization
        /// </summary>
        ///

        public virtual bool Init(ScreenManager screenManager, Game game, GraphicsDeviceManager graphics, SoundBank soundBank)
        {
            bool bReturn = true;

            m_ScreenManager = screenManager;
            m_Game = game;
            m_Graphics = graphics;
            m_Random = new Random();
            // A separate manager lets End unload this mode's assets without affecting content
            // loaded through the game's own manager.
            m_Content = new ContentManager(m_Game.Content.ServiceProvider);
            m_Content.RootDirectory = m_Game.Content.RootDirectory;
            m_SoundBank = soundBank;

            m_Viewport = m_Graphics.GraphicsDevice.Viewport;

            m_GameFont = m_Content.Load<SpriteFont>("Fonts\\FontGame");
            m_GameFontSmall = m_Content.Load<SpriteFont>("Fonts\\FontGameSmall");
            m_SafeRect = m_Content.Load<Texture2D>("Images\\gradient");

            m_World = new World(m_Game, m_Content, m_Graphics, m_ScreenManager, true, false);

            m_Camera = m_World.AddCamera(ECameraType.CAMERA_TYPE_WAYPOINT);
            m_Camera.Init(m_World, "Default");
            // The camera sits at height 500, looking slightly upward and into negative Z toward
            // (0, 600, -10).
            m_Camera.Position = Vector3.UnitY * 500;
            m_Camera.m_v3fTarget = new Vector3(0, 600, -10);
            m_Camera.NearDist = 1.0f;
            m_Camera.FarDist = 5000.0f;
            
            m_World.SetActiveCamera(m_Camera);
            //Create a light!
            Vector3 vPos = new Vector3(20, 20, -20);
            // The light is given four waypoints, starting at its own initial position.
            Light l = m_World.AddLight("light1", vPos, 100);
            l.AddWayPoint(vPos);
            l.AddWayPoint(new Vector3(-40, 20, -20));
            l.AddWayPoint(new Vector3(20, 30, -20));
            l.AddWayPoint(new Vector3(40, 20, -20));
            
            // The capacity of 3 controls how many layers CreateClouds builds. The camera must
            // already be active, because CreateClouds reads its far distance.
            m_aClouds = new List<SceneObject>(3);
            CreateClouds();

            return bReturn;
        }

        /// <summary>
        /// Mode end
        /// </summary>
        public virtual void End()
        {
            // After End the content manager is disposed, so the mode needs a new Init before it
            // can be used again.
            m_World.End();

            m_Content.Unload();
            m_Content.Dispose();
        }


        public virtual void CreateEnvironment()
        {
            m_aIslands = new List<SceneObject>(m_iMaxNumIslands);
            // A new list with capacity 5 reports a capacity of 5, so five islands are created.
            for (int i = 0; i < m_aIslands.Capacity; ++i)
            {
                // Random.Next(1, 8) picks model 1 through 7. Each island is placed 100 units
                // further back in Z than the one before: 0, -100, and so on down to -400.
                SceneObject o = m_World.AddSceneObject("Isla" + i.ToString(), "Models\\Islands\\isla" + m_Random.Next(1, 8), new Vector3(m_Random.Next(-m_iRadiusIslands, m_iRadiusIslands),
                    0.0f, -i * 100));
                // Random yaw between 0 and 359 degrees, converted to radians.
                o.Rotation = new Vector3(0, MathHelper.ToRadians(359 * (float)m_Random.NextDouble()), 0);
                m_aIslands.Add(o);
            }
        }

        public virtual void CreateClouds()
        {
            for(int i = 0; i < m_aClouds.Capacity; ++i)
            {
                string strModelName;
                // Index 0 gets the high layer, index 1 the medium layer, and every later index the
                // low layer.
                if(i == 0)
                {
                    strModelName = "Models\\Sky\\clouds_high";
                }
                else if(i == 1)
                {
                    strModelName = "Models\\Sky\\clouds_medium";
                }

                else
                {
                    strModelName = "Models\\Sky\\clouds_low";
                }

                Model modelCloud = m_Content.Load<Model>(strModelName);

                SceneObject cloud = new SceneObject();
                cloud.Init(m_World, "CloudLayer" + (i + 1).ToString(), modelCloud, false);
                // With a far distance of 5000 the scale is 4000, which keeps the cloud layers
                // inside the camera's far plane.
                cloud.Scale = m_World.GetActiveCamera().FarDist - 1000;

                m_aClouds.Add(cloud);
                // Registered as a dynamic object so the world updates it, while this class keeps
                // its own list for UpdateClouds.
                m_World.AddDynamicSceneObject(cloud);
            }
        }

        public virtual void StartNewGame()
        {    
        }

        /// <summary>
        /// Tells if the game mode is over
        /// </summary>
        public virtual bool IsGameOver() { return false;}

        public virtual bool CheckSignedPlayers()
        {
            // Reports players as still signed in until a sign-in change has been flagged.
            return !m_bPlayerSignChanged;
        }

        public virtual bool IsDisconnected()
        {
            return !CheckSignedPlayers();
        }

        public virtual void StopVibrations()
        {
            // Stops both motors on all four controller indices, 0 through 3.
            for (int i = 0; i < 4; i++)
                GamePad.SetVibration((PlayerIndex)i, 0.0f, 0.0f);
        }

        public virtual void UpdateVibration(float fElapsedSec)
        {}

        /// <summary>
        /// Main mode update
        /// </summary>
        public virtual void Update(float fElapsedSec)
        {
            // Clouds are moved before the world update so the world works with their positions for
            // this frame.
            UpdateClouds(fElapsedSec);
            
            m_World.Update(fElapsedSec);
        }

        public virtual void UpdateClouds(float fElapsedSec)
        {
            for(int i = 0; i < m_aClouds.Count; ++i)
            {
                // Each layer turns around X at a rate scaled by its index plus one, so the third
                // layer turns three times as fast as the first.
                m_aClouds[i].AddRotation(Vector3.UnitX * fElapsedSec * (i + 1));

                Vector3 vPos = m_aClouds[i].Position; 
                if(m_MasterEntity != null)
                    vPos.Z = m_MasterEntity.Position.Z;
                else
                    vPos.Z = 0;
                
                m_aClouds[i].Position = vPos;
            }
        }

        /// <summary>
        /// HandleInput
        /// </summary>
        public virtual void HandleInput(InputState input)
        {        
        }

        /// <summary>
        /// Draws the current mode
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch, ECameraStereoPass eCameraStereoPass)
        {
            // Draws the world for the given stereo pass. The sprite batch is passed through for
            // modes that draw on top of the scene.
            m_World.Draw(eCameraStereoPass);
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            // Draws the world once with no stereo pass.
            m_World.Draw(ECameraStereoPass.STEREO_PASS_NONE);
        }
    }
}
