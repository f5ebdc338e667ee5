/*
 * Keeps a camera locked to a moving entity. Each Update puts the eye at the target's position plus
 * one offset and the look-at point at the target's position plus another. The base camera then
 * rebuilds its view from those two points.
 */
using Microsoft.Xna.Framework;

namespace TalbeNor
{
    class CameraChase : Camera
    {
        private Entity m_Target;
        public Vector3 m_v3fOffsetToTarget;
        public Vector3 m_v3fViewOffsetFromTarget;

        public CameraChase()
        {
            m_Target = null;
            m_v3fOffsetToTarget = Vector3.Zero;
        }

        public bool Init(World world, string sName, Entity target, Vector3 v3fPositionOffset, Vector3 v3fViewOffset )
        {
            bool bReturn = base.Init( world, sName );

            m_v3fOffsetToTarget = v3fPositionOffset;
            m_v3fViewOffsetFromTarget = v3fViewOffset;

            if ( bReturn )
            {
                m_Target = target;
            }

            // Success needs both base initialisation and a target. If base Init fails, the given
            // target is not stored and the result depends on whatever target was already held,
            // which is null after construction.
            bReturn = ( m_Target != null );

            return bReturn;
        }

        public override void Update(float fElapsedSec)
        {
            // Without a target, the camera keeps its last eye and look-at point but still runs the
            // base update.
            if ( m_Target != null )
            {
                m_v3fTarget = m_Target.Position + m_v3fViewOffsetFromTarget;
                Position = m_Target.Position + m_v3fOffsetToTarget;
            }

            base.Update( fElapsedSec );
        }

        public void SetTarget( Entity target )
        {
            m_Target = target;
        }
    }
}
