/*
 * Base for scene objects: holds a name, a world reference, position, Euler rotation in degrees,
 * scale, velocity, acceleration and a visibility flag. Update steps motion with simple Euler
 * integration. Every rotation change, whether through the setter or through AddRotation, is
 * wrapped once toward the 0 to 360 range. Subclasses override Init, Update, End and
 * CollidesWithMe, and Init must run before anything that uses m_World.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;


namespace TalbeNor
{
    public class Entity
    {
        private string m_sName;							    // Name of the entity
        private Vector3 m_v3fPosition;						// Where are we?
        private Vector3 m_v3fRotation;						// Orientation - Heading/Pitch/Bank (Y/X/Z)
        private float m_fScale;							    // How big are we?
        private Vector3 m_v3fVelocity;						// Velocity (meters/sec)
        private Vector3 m_v3fAcceleration;					// Acceleration (m/sec?) 
        protected bool m_bRender;							// Are we rendering?
        protected World m_World;                            // Our world ref

        // Accessors
        public string Name { get { return m_sName; } set { m_sName = value; } }
        public Vector3 Position { get { return m_v3fPosition; } set { m_v3fPosition = value; } }
        public Vector3 Rotation { get { return m_v3fRotation; } set { m_v3fRotation = value; ModulateRotation(); } }
        public float Scale { get { return m_fScale; } set { m_fScale = value; } }
        public Vector3 Velocity { get { return m_v3fVelocity; } set { m_v3fVelocity = value; } }
        public Vector3 Acceleration { get { return m_v3fAcceleration; } set { m_v3fAcceleration = value; } }
        public bool Visible { get { return m_bRender; } set { m_bRender = value; } }


        public Entity()
        {
            m_sName             = "";
            m_World             = null;
            m_v3fPosition       = Vector3.Zero;
            m_v3fRotation       = Vector3.Zero;
            m_fScale            = 1.0f;
            m_v3fVelocity       = Vector3.Zero;
            m_v3fAcceleration   = Vector3.Zero;
            m_bRender           = true;
        }

        public virtual bool Init(World world, string sName)
        {
            bool bResult = true;
            m_World = world;
            m_sName = sName;

            // An empty name makes Init report failure, yet the world and name are still stored.
            bResult = (m_sName != "");

            return (bResult);
        }

        public virtual void End()
        {
        }

        /// <summary>
        /// Velocity is updated before position, so the new velocity already moves the entity this
        /// step. With acceleration (0,-10,0), zero velocity and 0.5 s, velocity becomes (0,-5,0)
        /// and position moves by (0,-2.5,0).
        /// </summary>
        public virtual void Update(float fElapsedSec)
        {
            // Modulate velocity by acceleration and position by velocity 
            m_v3fVelocity += m_v3fAcceleration * fElapsedSec;
            m_v3fPosition += m_v3fVelocity * fElapsedSec;
        }

        public virtual void AddRotation(Vector3 v3fRotation)
        {
            m_v3fRotation += v3fRotation;
            ModulateRotation();
        }

        private void ModulateRotation()
        {
            m_v3fRotation.X = ModulateFloat(m_v3fRotation.X, 0.0f, 360.0f);
            m_v3fRotation.Y = ModulateFloat(m_v3fRotation.Y, 0.0f, 360.0f);
            m_v3fRotation.Z = ModulateFloat(m_v3fRotation.Z, 0.0f, 360.0f);
        }

        /// <summary>
        /// Wraps by a single period only: 370 becomes 10 and -30 becomes 330, but 730 becomes 370,
        /// and exactly 360 stays 360.
        /// </summary>
        private float ModulateFloat(float fNumber, float fMin, float fMax)
        {
            float fOutput = fNumber;
            if (fNumber < fMin) { fOutput += fMax; }
            else if (fNumber > fMax) { fOutput -= fMax; }
            return (fOutput);
        }

        /// <summary>
        /// Base entities never collide; the argument is ignored here, so only overrides can return
        /// true.
        /// </summary>
        public virtual bool CollidesWithMe(Vector3 v3fOtherEntity)
        {
            // We don't collide unless we are a world object
            bool bResult = false;
            return (bResult);
        }
    }
}
