using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalbeNor
{
    /// <summary>
    /// A sky model drawn unlit around the camera, with its texture.
    /// </summary>
    class SkyBox
    {
        private SceneObject m_SkyObject;
        private Texture2D m_Texture;

        public SkyBox(ContentManager content, GraphicsDevice graphicsDevice)
        {
            m_Texture = content.Load<Texture2D>("Images\\skybox");
            m_SkyObject = new SceneObject();
            m_SkyObject.Init(null, "SkyBox", content.Load<Model>("Models\\Sky\\skybox"), false);
        }

        public Texture2D GetTexture()
        {
            return m_Texture;
        }

        /// <summary>
        /// The box follows the camera, so it always surrounds it.
        /// </summary>
        public void Draw(Camera camera)
        {
            m_SkyObject.Position = camera.Position;
            m_SkyObject.Draw(camera);
        }
    }
}
