using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace TalbeNor
{
    /// <summary>
    /// Ocean: describes an ocean-like water facet, on a perfectly flat plane.
    /// Implemented using a Vertex-Pixel Effect shader.
    /// </summary>
    public class Ocean
    {
        #region Water Graphics Members
        /// <summary>
        /// Draws one flat quad of two triangles, sized from the active camera's far distance. The
        /// waves come from the effect, not from the geometry.
        /// </summary>
        Effect oceanEffect;
        Texture2D OceanNormalMap;

        VertexPositionTexture[] OceanVerts;
        VertexDeclaration OceanVD;

        GraphicsDevice m_Graphics;

        World m_World;

        float m_fTime;
        float m_fFar;
        #endregion
   
        #region Flags
        private bool m_bVisible;
        #endregion
        #region Property Accessors
        public bool Visible
        {
            get { return m_bVisible; }
            set { m_bVisible = value; }
        }
        #endregion

        /// <summary>
        /// Constructor. 
        /// </summary>
        public Ocean( )
        {}

        /// <summary>
        /// Loads the graphic effect for the water, using a Vertex-Pixel shader pair.
        /// Ocean is loaded flat, and the effect and waves are just pertubation of 
        /// the body itself.
        /// An effort is being made to pattern it after an actual body of water, with specularity, and
        /// movement but without unrealistic effects such as splashes or reaction to objects.
        /// </summary>
        /// <param name="Content">Pointer to the Content Manager that will supply textures and effects.</param>
        /// <param name="graphics">Pointer to the GraphicsDevice that will be drawing the effects.</param>
        /// <param name="world">Pointer to the world the ocean is part of.</param>
        public void Load(ContentManager Content, GraphicsDevice graphics, World world)
        {
            m_Graphics = graphics;
            m_World = world;
            m_fTime = 0;
            // Must equal the ±1000 extent built below. Update rebuilds the plane only when the
            // camera's far distance differs from this value.
            m_fFar = 1000;
            m_bVisible = true;

            oceanEffect = Content.Load<Effect>("Water\\OceanShader2D");

            //Load the normal map for the moving water
            OceanNormalMap = Content.Load<Texture2D>("Water\\Ocean2_N");

            /// We need a flat plain, which will be turned into a terrain through
            /// the shader. It will be 2000 long, so from -1000 to 1000.
            OceanVerts = new VertexPositionTexture[6];
            OceanVerts[0] = new VertexPositionTexture(new Vector3(-1000, 0, -1000), new Vector2(0, 0));
            OceanVerts[1] = new VertexPositionTexture(new Vector3(1000, 0, -1000), new Vector2(1, 0));
            OceanVerts[2] = new VertexPositionTexture(new Vector3(-1000, 0, 1000), new Vector2(0, 1));
            // The second triangle reuses corners 2 and 1, so both triangles share the diagonal.
            // The struct values are copied into the new slots.
            OceanVerts[3] = OceanVerts[2];
            OceanVerts[4] = OceanVerts[1];
            OceanVerts[5] = new VertexPositionTexture(new Vector3(1000, 0, 1000), new Vector2(1, 1));

            // DrawUserPrimitives needs a declaration set on the device, and this one matches
            // VertexPositionTexture.
            OceanVD = new VertexDeclaration(m_Graphics, VertexPositionTexture.VertexElements);
        }

        /// <summary>
        /// Forced reinitialization of the ocean rectangle. This is done when the
        /// far clip plane of the camera changes.
        /// </summary>
        public void RecreateGeometry()
        {
            /// We need a flat plain, which will be turned into a terrain through
            /// the shader. It spans from -far to far.
            OceanVerts = new VertexPositionTexture[6];
            // The side length is 2 × far, so far 3000 gives a 6000-unit square. Texture
            // coordinates stay 0..1 across it whatever the size.
            OceanVerts[0] = new VertexPositionTexture(new Vector3(-m_fFar, 0, -m_fFar), new Vector2(0, 0));
            OceanVerts[1] = new VertexPositionTexture(new Vector3(m_fFar, 0, -m_fFar), new Vector2(1, 0));
            OceanVerts[2] = new VertexPositionTexture(new Vector3(-m_fFar, 0, m_fFar), new Vector2(0, 1));
            OceanVerts[3] = OceanVerts[2];
            OceanVerts[4] = OceanVerts[1];
            OceanVerts[5] = new VertexPositionTexture(new Vector3(m_fFar, 0, m_fFar), new Vector2(1, 1));

            OceanVD.Dispose();
            OceanVD = new VertexDeclaration(m_Graphics, VertexPositionTexture.VertexElements);
        }

        /// <summary>
        /// Update the ocean values (just extremely simply for zany perturbation. Mostly a
        /// testbed for the shader values)
        /// </summary>
        /// <param name="fElapsedSec">Number of seconds that have passed since last update.</param>
        public void Update(float fElapsedSec)
        {
            // Accumulates without reset and is passed to the shader as xTime.
            m_fTime += fElapsedSec;
            // Exact float comparison, so the geometry is rebuilt only on frames where the far
            // distance actually changed. Load must have run first so that m_World is set.
            if (m_World.GetActiveCamera().FarDist != m_fFar)
            {
                m_fFar = m_World.GetActiveCamera().FarDist;
                RecreateGeometry();
            }
        }


        /// <summary>
        /// Draw the water, using the custom effects. Obtains reflectionMaps and such.
        /// </summary>
        /// <param name="cam">Active camera (to obtain proper matrices)</param>
        /// <param name="reflectionMap">Reflection map off the back surface (sky, skybox)</param>
        /// <param name="refractionMap">Refraction map of surfaces below the water level</param>
        /// <param name="reflectionView">Special camera for reflection view</param>
        public void Draw(Camera cam, Texture2D reflectionMap, Texture2D refractionMap, Matrix reflectionView)
        {
            /// No frills loading and setting of shader parameters    
            oceanEffect.CurrentTechnique = oceanEffect.Techniques["Water"];
            // Move the origin along with the camera depth
            Matrix tworld = Matrix.CreateTranslation(new Vector3(0, 0, cam.Position.Z));


            // The translation follows only the camera's Z. The plane stays centred on X = 0
            // whatever the camera's X.
            oceanEffect.Parameters["xWorld"].SetValue(tworld);
            oceanEffect.Parameters["xView"].SetValue(cam.GetViewMatrix());
            oceanEffect.Parameters["xReflectionView"].SetValue(reflectionView);
            oceanEffect.Parameters["xProjection"].SetValue(cam.m_ProjMatrix);
            oceanEffect.Parameters["xReflectionMap"].SetValue(reflectionMap);
            oceanEffect.Parameters["xRefractionMap"].SetValue(refractionMap);
            oceanEffect.Parameters["xWaterBumpMap"].SetValue(OceanNormalMap);

            // Wave and wind values are fixed constants, set again on every draw.
            oceanEffect.Parameters["xWaveLength"].SetValue(0.1f);
            oceanEffect.Parameters["xWaveHeight"].SetValue(0.03f);
            oceanEffect.Parameters["xTime"].SetValue(m_fTime);

            oceanEffect.Parameters["xWindForce"].SetValue(0.01f);
            oceanEffect.Parameters["xWindDirection"].SetValue(new Vector3(0.0f, 0.0f, -1.0f));

            // Begin/End on the effect and on each pass bracket the draw call, as XNA 3.1 effects
            // require.
            oceanEffect.Begin();
            foreach (EffectPass pass in oceanEffect.CurrentTechnique.Passes)
            {
                pass.Begin();
                // Set inside each pass, before the draw call that depends on it.
                m_Graphics.VertexDeclaration = OceanVD;
                // A primitive count of 2 over a triangle list uses all six vertices (2 × 3).
                m_Graphics.DrawUserPrimitives(PrimitiveType.TriangleList, OceanVerts, 0, 2);
                pass.End();
            }
            oceanEffect.End();
        }
    }
}
