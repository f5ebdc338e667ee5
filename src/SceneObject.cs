using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalbeNor
{
    /// <summary>
    /// An entity drawn with a model: scaled, rotated in degrees (Y heading, X pitch, Z bank) and
    /// placed at its position, seen through the world's active camera. Lit objects take the
    /// world's lights.
    /// </summary>
    public class SceneObject : Entity
    {
        private Model m_Model;
        private bool m_bLighting;

        public bool Lighting { get { return m_bLighting; } set { m_bLighting = value; } }

        public SceneObject()
        {
            m_Model = null;
            m_bLighting = true;
        }

        public bool Init(World world, string sName, Model model)
        {
            return Init(world, sName, model, true);
        }

        public bool Init(World world, string sName, Model model, bool bLighting)
        {
            bool bResult = base.Init(world, sName);

            m_Model = model;
            m_bLighting = bLighting;

            bResult &= (m_Model != null);

            return bResult;
        }

        /// <summary>
        /// Scale, then heading, pitch and bank in degrees, then the position.
        /// </summary>
        public static Matrix GetWorldMatrix(Entity entity)
        {
            return Matrix.CreateScale(entity.Scale) *
                   Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(entity.Rotation.Y),
                                                 MathHelper.ToRadians(entity.Rotation.X),
                                                 MathHelper.ToRadians(entity.Rotation.Z)) *
                   Matrix.CreateTranslation(entity.Position);
        }

        public void Draw()
        {
            Draw(m_World.GetActiveCamera());
        }

        public void Draw(Camera camera)
        {
            Matrix world = GetWorldMatrix(this);
            Matrix[] aTransforms = new Matrix[m_Model.Bones.Count];
            m_Model.CopyAbsoluteBoneTransformsTo(aTransforms);

            foreach (ModelMesh mesh in m_Model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = aTransforms[mesh.ParentBone.Index] * world;
                    effect.View = camera.GetViewMatrix();
                    effect.Projection = camera.m_ProjMatrix;
                    effect.LightingEnabled = m_bLighting;
                    if (m_bLighting)
                    {
                        SetLights(effect);
                    }
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// The first three lights of the world shine on the object from where they stand.
        /// </summary>
        private void SetLights(BasicEffect effect)
        {
            BasicDirectionalLight[] aDirectionalLights = { effect.DirectionalLight0, effect.DirectionalLight1, effect.DirectionalLight2 };

            effect.AmbientLightColor = new Vector3(0.3f, 0.3f, 0.3f);
            for (int i = 0; i < aDirectionalLights.Length; i++)
            {
                Light light = m_World.GetLight(i);
                aDirectionalLights[i].Enabled = (light != null);
                if (light != null)
                {
                    Vector3 v3fDirection = Position - light.Position;
                    if (v3fDirection.Length() > 0.0f)
                    {
                        v3fDirection.Normalize();
                    }
                    aDirectionalLights[i].Direction = v3fDirection;
                    aDirectionalLights[i].DiffuseColor = Vector3.One;
                }
            }
        }

        /// <summary>
        /// The model's bones whose names start with the prefix: the camera and light markers.
        /// </summary>
        public List<ModelBone> GetDummiesStartedWith(string sPrefix)
        {
            List<ModelBone> aDummies = new List<ModelBone>();

            foreach (ModelBone bone in m_Model.Bones)
            {
                if (bone.Name != null && bone.Name.StartsWith(sPrefix))
                {
                    aDummies.Add(bone);
                }
            }

            return aDummies;
        }

        /// <summary>
        /// The name between the type prefix and the rest: "c_default_pos01" gives "default".
        /// </summary>
        public string GetDummyShortName(string sDummyName)
        {
            string[] asElements = sDummyName.Split('_');

            return (asElements.Length > 1 ? asElements[1] : sDummyName);
        }
    }
}
