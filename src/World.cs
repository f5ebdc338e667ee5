/*
 * Holds the renderable contents of a scene and the camera viewing it. SetScene loads a model whose
 * dummy bones named c_ and l_ become waypoint cameras and lights; other calls add static objects,
 * dynamic objects, player avatars and other avatars to separate lists. Update advances lights, the
 * active camera, both avatar lists, dynamic objects and the ocean. When the ocean is on, Draw
 * first renders refraction and reflection maps into off-screen targets, the latter through a
 * temporary mirrored camera, and then draws the scene to the caller's target. End clears every
 * list and disposes the render targets.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace TalbeNor
{
    public class World
    {
        public Microsoft.Xna.Framework.Game m_Game;
        public ContentManager m_Content;
        public GraphicsDeviceManager m_Graphics;

        /// <summary>
        /// Model set by SetScene. Its dummy bones are read for cameras and lights, and it is not
        /// put in any of the lists below.
        /// </summary>
        private SceneObject m_Scene;

        private List<Camera> m_aCameras;
        /// <summary>
        /// Drawn after the ocean with alpha blending and wrap addressing forced on. Objects in
        /// m_aSceneObjects are drawn before the ocean.
        /// </summary>
        private List<SceneObject> m_aDynamicSceneObjects;
        private List<SceneObject> m_aSceneObjects;
        private List<Light> m_aLights;
        private List<Avatar> m_aAvatars;
        private List<Avatar> m_aPlayerAvatars;

        private Texture2D m_TexReflection;
        private Texture2D m_TexRefraction;
        /// <summary>
        /// View matrix of the mirrored camera from the last reflection pass. It is handed to
        /// Ocean.Draw together with both map textures.
        /// </summary>
        private Matrix m_ReflectionViewMatrix;
        /// <summary>
        /// Update and Draw dereference this, so SetScene or SetActiveCamera must have set it first.
        /// </summary>
        private Camera m_CurrentCamera;

        private bool m_bOceanRender;
        private Ocean m_Ocean;
        private bool m_bSkyboxRender;
        private SkyBox m_Skybox;

        private RenderTarget2D m_RenderTargetReflection;
        private RenderTarget2D m_RenderTargetRefraction;
        private SpriteBatch m_SpriteBatch;

        private PresentationParameters m_PP;

        private ScreenManager m_ScreenManager;

        private Color m_ClearColor;
        public Color ClearColor
        {
            set { m_ClearColor = value; }
            get { return m_ClearColor; }
        }

        public World( Microsoft.Xna.Framework.Game game,
                      ContentManager content,
                      GraphicsDeviceManager graphics,
                      ScreenManager screenManager,
                      bool bOceanRender,
                      bool bSkyboxRender)
        {
            m_Game = game;
            m_Content = content;
            m_Graphics = graphics;
            m_ScreenManager = screenManager;

            m_ClearColor = Color.SkyBlue;

            m_aCameras = new List<Camera>();
            m_aDynamicSceneObjects = new List<SceneObject>();
            m_aSceneObjects = new List<SceneObject>();
            m_aLights = new List<Light>();
            m_aAvatars = new List<Avatar>();
            m_aPlayerAvatars = new List<Avatar>();
            m_CurrentCamera = null;
            
            m_SpriteBatch = new SpriteBatch(m_Graphics.GraphicsDevice);

            m_PP = m_Graphics.GraphicsDevice.PresentationParameters;
            m_TexReflection = null;
            m_TexRefraction = null;
            
            // Both targets copy the back buffer's size and multisampling as they are at
            // construction.
            m_RenderTargetReflection = new RenderTarget2D(graphics.GraphicsDevice, m_PP.BackBufferWidth, 
                                                          m_PP.BackBufferHeight, 1, SurfaceFormat.Color, 
                                                          m_PP.MultiSampleType, m_PP.MultiSampleQuality);
            m_RenderTargetRefraction = new RenderTarget2D(graphics.GraphicsDevice, m_PP.BackBufferWidth, 
                                                          m_PP.BackBufferHeight, 1, SurfaceFormat.Color, 
                                                          m_PP.MultiSampleType, m_PP.MultiSampleQuality);

            m_ReflectionViewMatrix = Matrix.Identity;

            m_Ocean = null;
            m_bOceanRender = bOceanRender;
            // The ocean and skybox are created only when their flags are set. Later code tests the
            // flag before touching either object.
            if (m_bOceanRender)
            {
                m_Ocean = new Ocean();
                m_Ocean.Load(m_Content, m_Graphics.GraphicsDevice, this);
            }

            m_Skybox = null;
            m_bSkyboxRender = bSkyboxRender;
            if (m_bSkyboxRender)
                m_Skybox = new SkyBox(m_Content, m_Graphics.GraphicsDevice);
        }

        public bool IsStereoEnabled()
        {
            return m_ScreenManager.GetStereo();
        }

        /// <summary>
        /// The render targets made in the constructor are disposed here and never recreated.
        /// Drawing ocean maps after End would use disposed targets.
        /// </summary>
        public void End()
        {
            m_aCameras.Clear();
            m_aLights.Clear();
            m_aDynamicSceneObjects.Clear();
            m_aSceneObjects.Clear();
            m_aAvatars.Clear();
            m_aPlayerAvatars.Clear();

            if (m_TexReflection != null)
                m_TexReflection.Dispose();
            if (m_TexRefraction != null)
                m_TexRefraction.Dispose();
            m_RenderTargetRefraction.Dispose();
            m_RenderTargetReflection.Dispose();
        }

        public void Clear()
        {

        }

        public Model CacheFile( string sFile )
        {
            // ContentManager keeps loaded assets, so loading the same asset name again returns the
            // cached model.
            Model loadModel = m_Content.Load<Model>(sFile);
            return loadModel;
        }

        public SceneObject SetScene( string sName, 
                                     string sFile)
        {
            // Returns null if the model fails to initialise or if camera or light processing
            // fails. In the latter case m_Scene has already been replaced, and any cameras or
            // lights added before the failure stay listed.
            bool bReturn = true;
            Model loadModel = m_Content.Load<Model>(sFile);
            bReturn = (loadModel != null);
            SceneObject so = new SceneObject();
            if ( bReturn )
            {
                bReturn = so.Init( this, sName, loadModel );
            }

            if ( bReturn )
            {
                m_Scene = so;
                bReturn = ProcessSceneCameras();

                if (bReturn)
                {
                    bReturn = ProcessSceneLights();
                }
            }

            if ( !bReturn )
            {
                so = null;
            }

            return so;
        }

        public SceneObject GetScene()
        {
            return m_Scene;
        }

        private bool ProcessSceneLights()
        {
            bool bReturn = ( m_Scene != null );

            if ( bReturn )
            {
                // Each l_ dummy becomes a light at its bone's own Transform translation, with
                // range 1000 and the dummy's short name.
                List<ModelBone> dummies = m_Scene.GetDummiesStartedWith("l_");

                // maybe several lights...
                string sCurrentName;
                Light l;
                foreach( ModelBone mb in dummies)
                {
                    sCurrentName = m_Scene.GetDummyShortName(mb.Name);
                    l = AddLight( sCurrentName, mb.Transform.Translation, 1000.0f );
                    if ( l == null )
                        bReturn = false;
                }
            }

            return bReturn;
        }

        private bool ProcessSceneCameras()
        {
            bool bReturn = (m_Scene != null);

            if (bReturn )
            {
                // Camera dummies come in pairs, one _pos and one _tar per waypoint. An odd count
                // or no dummies at all fails the whole pass.
                List<ModelBone> dummies = m_Scene.GetDummiesStartedWith("c_");

                // check that #dummies % 2 == 0 (one for the pos and other for the target)
                bReturn = (dummies.Count % 2 == 0) && dummies.Count > 0;
                if( bReturn )
                {
                    // maybe several cameras...
                    string sCurrentName;
                    // iDummy is never advanced. Progress comes from removing every position and
                    // target dummy a camera consumes, and any failure ends the loop through
                    // bReturn.
                    for( int iDummy = 0; bReturn && iDummy < dummies.Count; )
                    {
                        // find pos&tar for the camera, just search c_positionname
                        string sTemp;
                        string sNoCameraName = m_Scene.GetDummyShortName( dummies[iDummy].Name );
                        sTemp = "c_" + sNoCameraName; // the 'c_' is the start indicator
                        
                        // All waypoints for one camera are gathered by prefix. Entry ip in the
                        // position list is paired with entry ip in the target list, so both lists
                        // must line up.
                        List<ModelBone> cameraPositions = m_Scene.GetDummiesStartedWith(sTemp + "_pos");
                        List<ModelBone> cameraTargets = m_Scene.GetDummiesStartedWith(sTemp + "_tar");

                        // With unequal position and target counts, or none, the pass stops at once
                        // and no camera is made for that name.
                        bReturn = (cameraPositions.Count == cameraTargets.Count) && cameraPositions.Count > 0;
                        if (bReturn)
                        {
                            // AddCamera has already put the camera in m_aCameras, so a failed Init
                            // has to take it back out.
                            CameraWaypoint cw = (CameraWaypoint) AddCamera( ECameraType.CAMERA_TYPE_WAYPOINT );
                            bReturn = cw.Init(this, sNoCameraName, cameraPositions[0], cameraTargets[0] );
                            dummies.Remove( cameraPositions[0] );
                            dummies.Remove( cameraTargets[0] );
                            if ( bReturn )
                            {
                                for( int ip = 1; ip < cameraPositions.Count; ip++)
                                {
                                    cw.AddWayPoint( cameraPositions[ip], cameraTargets[ip] );
                                    dummies.Remove( cameraPositions[ip] );
                                    dummies.Remove( cameraTargets[ip] );
                                }

                                // A camera whose short name is default becomes the active one.
                                if ( sNoCameraName == "default" )
                                {
                                    m_CurrentCamera = cw;
                                }
                            }
                            else
                            {
                                m_aCameras.Remove(cw);
                            }
                        }
                    }
                }
            }

            // by default, the first camera if there's no default
            if ( m_CurrentCamera == null && m_aCameras.Count > 0 )
            {
                // Reached even when processing failed, so the active camera may be one that was
                // built before the failure.
                m_CurrentCamera = m_aCameras[0];
            }

            return bReturn;
        }

        /* Scene Objects */
        public SceneObject AddSceneObject( string sName, 
                                           string sFile, 
                                           Vector3 vPos)
        {
            // Static objects go into m_aSceneObjects and are drawn before the ocean. Returns null
            // if the model fails to load or initialise.
            bool bReturn = true;
            Model loadModel = m_Content.Load<Model>(sFile);
            bReturn = (loadModel != null);
            SceneObject so = new SceneObject();
            if ( bReturn )
            {
                bReturn = so.Init( this, sName, loadModel );
            }
            if( bReturn )
            {
                so.Position = vPos;
                m_aSceneObjects.Add( so );
            }
            if ( !bReturn )
            {
                so = null;
            }

            return so;
        }

        public SceneObject AddDynamicSceneObject( string sName, 
                                                  string sFile, 
                                                  Vector3 vPos)
        {
            // Dynamic objects are updated every frame and drawn after the ocean with alpha
            // blending. Returns null if the model fails to load or initialise.
            bool bReturn = true;
            Model loadModel = m_Content.Load<Model>(sFile);
            bReturn = (loadModel != null);
            SceneObject so = new SceneObject();
            if ( bReturn )
            {
                bReturn = so.Init( this, sName, loadModel );
                if( bReturn )
                {
                    so.Position = vPos;
                    m_aDynamicSceneObjects.Add( so );
                }
            }
            if ( !bReturn )
            {
                so = null;
            }

            return so;
        }

        public bool AddDynamicSceneObject( SceneObject so )
        {
            bool bReturn = true;

            // Nothing is checked here, so the same object can be listed twice and would then be
            // updated and drawn twice.
            m_aDynamicSceneObjects.Add( so );

            return bReturn;
        }

        public bool DeleteDynamicSceneObject( SceneObject so )
        {
            // Returns false when the object was not in the list. Only the first match is removed.
            bool bReturn = m_aDynamicSceneObjects.Remove( so );

            return bReturn;
        }
        
        /* Lights */
        public Light AddLight( string sName, 
                               Vector3 v3fPos, 
                               float fRange )
        {
            // The new light is listed and returned whatever Init reports, so the result is never
            // null.
            Light l = new Light();
            l.Init( this, sName, v3fPos, fRange );

            m_aLights.Add( l );
            return l;
        }

        public int GetNumLights()
        {
            return m_aLights.Count;
        }

        public Light GetLight( int iLight )
        {
            Light li = null;

            // An index at or past the count gives null.
            if ( iLight < m_aLights.Count )
                li = m_aLights[iLight];
            return li;
        }

        /* Players */
        public void AddPlayerAvatar(Avatar avatar)
        {
            // Player avatars are kept apart from other avatars. Both lists are updated and drawn,
            // player avatars first.
            m_aPlayerAvatars.Add(avatar);   
        }

        public Avatar AddPlayerAvatar( AvatarDescription avatarDescription)
        {
            Avatar av = new Avatar();
            av.Init( this, m_Content, null, avatarDescription );
            m_aPlayerAvatars.Add( av );
            return av;
        }

        /* Avatars */
        public Avatar AddAvatar( AvatarDescription avatarDescription)
        {
            Avatar av = new Avatar();
            av.Init( this, m_Content, null, avatarDescription);
            m_aAvatars.Add( av );
            return av;
        }

        public List<Avatar> GetAvatarList()
        {
            return m_aAvatars;
        }
        
        /* Cameras */
        public Camera AddCamera( ECameraType eType )
        {
            Camera c = null;

            // Only the waypoint and chase types create a camera. It is listed before it is
            // initialised, so the caller must call Init on it.
            switch( eType )
            {
                case ECameraType.CAMERA_TYPE_WAYPOINT:
                    c = new CameraWaypoint();
                    break;
                case ECameraType.CAMERA_TYPE_CHASE:
                    c = new CameraChase();
                    break;
            }

            m_aCameras.Add( c );
            return c;
        }

        public void SetActiveCamera( Camera camera )
        {
            m_CurrentCamera = camera;
        }

        public Camera GetActiveCamera()
        {
            return m_CurrentCamera;
        }

        public Camera GetCameraByName( string sName )
        {
            Camera camToReturn = null;

            // The first camera with exactly this name wins, and null is returned when none
            // matches.
            for( int i = 0; camToReturn == null && i < m_aCameras.Count; i++)
            {
                if ( m_aCameras[i].Name == sName )
                {
                    camToReturn = m_aCameras[i];
                }
            }

            return camToReturn;
        }

        public int GetNumSceneObjects()
        {
            return m_aSceneObjects.Count;
        }

        public SceneObject GetSceneObject( int iIndex )
        {
            SceneObject soToReturn = null;

            if ( ( iIndex >= 0 && iIndex < m_aSceneObjects.Count ) )
            {
                soToReturn = m_aSceneObjects[iIndex];
            }

            return soToReturn;
        }

        public SceneObject GetSceneObject( string sName )
        {
            SceneObject soToReturn = null;
            bool bExit = false;
            // The first static object with exactly this name wins, and null is returned when none
            // matches.
            for( int i = 0, iTotal = m_aSceneObjects.Count; 
                 !bExit && i < iTotal; 
                 i++)
            {
                if ( m_aSceneObjects[i].Name == sName )
                {
                    soToReturn = m_aSceneObjects[i];
                    bExit = true;
                }
            }

            return soToReturn;
        }

        public SceneObject GetDynamicSceneObject( string sName )
        {
            SceneObject soToReturn = null;
            bool bExit = false;
            // The first dynamic object with exactly this name wins, and null is returned when none
            // matches.
            for( int i = 0, iTotal = m_aDynamicSceneObjects.Count; 
                 !bExit && i < iTotal; 
                 i++)
            {
                if ( m_aDynamicSceneObjects[i].Name == sName )
                {
                    soToReturn = m_aDynamicSceneObjects[i];
                    bExit = true;
                }
            }

            return soToReturn;
        }

        public void Update( float fElapsedSec )
        {
            foreach( Light l in m_aLights)
            {
                l.Update( fElapsedSec );
            }

            // Lights update before the camera, and the camera before avatars and dynamic objects.
            m_CurrentCamera.Update( fElapsedSec );

            foreach( Avatar a in m_aPlayerAvatars )
            {
                a.Update( fElapsedSec );
            }

            foreach( Avatar a in m_aAvatars )
            {
                a.Update( fElapsedSec );
            }

            foreach( SceneObject so in m_aDynamicSceneObjects )
            {
                so.Update( fElapsedSec );
            }
            
            if ( m_bOceanRender )
                m_Ocean.Update( fElapsedSec );
        }

        public void Draw( ECameraStereoPass eCameraStereoPass )
        {
            // Draw runs once per stereo eye. The right-eye pass skips the map passes and reuses
            // the refraction and reflection textures from the previous Draw.
            m_CurrentCamera.StereoPass = eCameraStereoPass;

            if (m_bOceanRender && m_CurrentCamera.StereoPass != ECameraStereoPass.STEREO_PASS_RIGHT)
            {
                // The ocean is hidden while the maps are drawn, so DrawScene does not render the
                // water into its own textures.
                m_Ocean.Visible = false;
                DrawRefractionMap();
                DrawReflectionMap();
                m_Ocean.Visible = true;
            }
            DrawScene();
        }

        public void DrawScene()
        {
            // The skybox is drawn first with whatever camera is active, which is the mirrored one
            // during the reflection pass.
            if ( m_bSkyboxRender)
            {
                m_Skybox.GetTexture();
                m_Skybox.Draw(m_CurrentCamera);
            }

            foreach (SceneObject so in m_aSceneObjects)
            {
                if(so.Visible)
                    so.Draw();
            }

            foreach( Avatar a in m_aPlayerAvatars )
            {
                if(a.Visible)
                    a.Draw();
            }

            foreach( Avatar a in m_aAvatars )
            {
                if(a.Visible)
                    a.Draw();
            }

            // save
            bool bLastAlphaBlendEnable = m_Graphics.GraphicsDevice.RenderState.AlphaBlendEnable;
            Blend last_AlphaSourceBlend = m_Graphics.GraphicsDevice.RenderState.AlphaSourceBlend;
            Blend last_AlphaDestinationBlend = m_Graphics.GraphicsDevice.RenderState.AlphaDestinationBlend;
            TextureAddressMode last_AddressU = m_Graphics.GraphicsDevice.SamplerStates[0].AddressU;
            TextureAddressMode last_AddressV = m_Graphics.GraphicsDevice.SamplerStates[0].AddressV;

            // The state saved above is from before the ocean draws. Anything Ocean.Draw changes is
            // overwritten next, and the saved values are put back after the dynamic objects.
            if (m_bOceanRender && m_Ocean.Visible)
                m_Ocean.Draw(m_CurrentCamera, m_TexReflection, m_TexRefraction, m_ReflectionViewMatrix);

            // re-set if needed
            m_Graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            m_Graphics.GraphicsDevice.RenderState.AlphaSourceBlend = Blend.SourceAlpha;
            m_Graphics.GraphicsDevice.RenderState.AlphaDestinationBlend = Blend.InverseSourceAlpha;
            m_Graphics.GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            m_Graphics.GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;

            foreach (SceneObject so in m_aDynamicSceneObjects)
            {
                if(so.Visible)
                    so.Draw();
            }

            // restore
            m_Graphics.GraphicsDevice.RenderState.AlphaBlendEnable = bLastAlphaBlendEnable;
            m_Graphics.GraphicsDevice.RenderState.AlphaSourceBlend = last_AlphaSourceBlend;
            m_Graphics.GraphicsDevice.RenderState.AlphaDestinationBlend = last_AlphaDestinationBlend;
            m_Graphics.GraphicsDevice.SamplerStates[0].AddressU = last_AddressU;
            m_Graphics.GraphicsDevice.SamplerStates[0].AddressV = last_AddressV;
        }



        // Reflection...
        private Plane CreatePlane(float height, Vector3 planeNormalDirection, Matrix currentViewMatrix, bool clipSide)
        {
            // Plane (normal, height) is optionally negated and then moved into clip space by the
            // inverse transpose of view times projection. For example, normal (0,-1,0) with height
            // 0 gives (0,-1,0,0); with clipSide set it becomes (0,1,0,0), which selects the
            // opposite half-space around y = 0.
            planeNormalDirection.Normalize();
            Vector4 planeCoeffs = new Vector4(planeNormalDirection, height);
            if (clipSide)
                planeCoeffs *= -1;

            Matrix worldViewProjection = currentViewMatrix * m_CurrentCamera.m_ProjMatrix;
            Matrix inverseWorldViewProjection = Matrix.Invert(worldViewProjection);
            inverseWorldViewProjection = Matrix.Transpose(inverseWorldViewProjection);

            planeCoeffs = Vector4.Transform(planeCoeffs, inverseWorldViewProjection);
            Plane finalPlane = new Plane(planeCoeffs);

            return finalPlane;
        }

       private void DrawRefractionMap()
        {
            // The current render target is kept and restored afterwards, so the caller's target is
            // left as it was found.
            RenderTarget2D tempTarget = (RenderTarget2D) m_Graphics.GraphicsDevice.GetRenderTarget(0);
            Plane refractionPlane = CreatePlane(0.0f, new Vector3(0, -1, 0), m_CurrentCamera.GetViewMatrix(), false);
            m_Graphics.GraphicsDevice.ClipPlanes[0].Plane = refractionPlane;
            m_Graphics.GraphicsDevice.ClipPlanes[0].IsEnabled = true;

            m_Graphics.GraphicsDevice.SetRenderTarget(0, m_RenderTargetRefraction);
            m_Graphics.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, m_ClearColor, 1.0f, 0);
        
            DrawScene();

            m_Graphics.GraphicsDevice.ClipPlanes[0].IsEnabled = false;
            m_Graphics.GraphicsDevice.SetRenderTarget(0, tempTarget);

            // The texture is fetched only after switching away from the target, so it holds the
            // finished refraction image.
            m_TexRefraction = m_RenderTargetRefraction.GetTexture();
        }

       private void DrawReflectionMap()
        {
            // Mirrors the eye and the look-at point across y = 0.
            Vector3 flippedPosition = m_CurrentCamera.Position;
            flippedPosition.Y = -m_CurrentCamera.Position.Y;

            Vector3 flippedTarget = m_CurrentCamera.m_v3fTarget;
            flippedTarget.Y = -m_CurrentCamera.m_v3fTarget.Y;
            Quaternion qRot = Quaternion.CreateFromYawPitchRoll(  MathHelper.ToRadians(m_CurrentCamera.Rotation.Y),
                    MathHelper.ToRadians(m_CurrentCamera.Rotation.X),
                    MathHelper.ToRadians(m_CurrentCamera.Rotation.Z));
            // The up vector for the mirrored view is built by rotating the X axis by the camera's
            // yaw, pitch and roll, crossing it with the mirrored view direction and normalising.
            Vector3 up = Vector3.Transform(new Vector3(1,0,0), qRot);
            Vector3 sideVector = Vector3.Cross(up, flippedTarget - flippedPosition);
            sideVector.Normalize();

            m_ReflectionViewMatrix = Matrix.CreateLookAt(flippedPosition, flippedTarget, sideVector);
            // The active camera is swapped for a temporary mirrored one, so DrawScene and the
            // skybox render from below. The original camera is restored at the end.
            Camera camAux = m_CurrentCamera;

            Camera camClone;
            camClone = new Camera();
            camClone.Init(this, "camAux");
            camClone.Position = flippedPosition;
            camClone.m_v3fTarget = flippedTarget;
            camClone.UpVector = sideVector;
            camClone.NearDist = m_CurrentCamera.NearDist;
            camClone.FarDist = m_CurrentCamera.FarDist;
            camClone.FOV = m_CurrentCamera.FOV;
            // Projection and clip distances are copied so the reflection image lines up with the
            // main view.
            camClone.m_ProjMatrix = m_CurrentCamera.m_ProjMatrix;
            camClone.Update(0);

            m_CurrentCamera = camClone;

            // Uses the mirrored view matrix and the flipped side, so the reflection pass clips to
            // the opposite half-space from refraction, offset by the -0.5 height.
            Plane reflectionPlane = CreatePlane(-0.5f, new Vector3(0, -1, 0), m_ReflectionViewMatrix, true);
            m_Graphics.GraphicsDevice.ClipPlanes[0].Plane = reflectionPlane;
            m_Graphics.GraphicsDevice.ClipPlanes[0].IsEnabled = true;

            RenderTarget2D tempTarget = (RenderTarget2D)m_Graphics.GraphicsDevice.GetRenderTarget(0);
            m_Graphics.GraphicsDevice.SetRenderTarget(0, m_RenderTargetReflection);
            m_Graphics.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, m_ClearColor, 1.0f, 0);

            DrawScene();

            // Reset the device
            m_Graphics.GraphicsDevice.ClipPlanes[0].IsEnabled = false;
            m_Graphics.GraphicsDevice.SetRenderTarget(0, tempTarget);

            m_TexReflection = m_RenderTargetReflection.GetTexture();
           
            // The original camera must be put back before DrawScene runs for the real frame.
            m_CurrentCamera = camAux;
        } // End of DrawReflectionMap

    }
}
