using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TalbeNor
{
    /// <summary>
    /// A light with a range that moves along its waypoints in a loop.
    /// </summary>
    public class Light : Entity
    {
        private float m_fRange;
        private float m_fSpeed;
        private List<Vector3> m_aWayPoints;
        private int m_iCurrentWayPoint;

        public Light()
        {
            m_fRange = 0.0f;
            // Units per second along the path.
            m_fSpeed = 10.0f;
            m_aWayPoints = new List<Vector3>();
            m_iCurrentWayPoint = 0;
        }

        public bool Init(World world, string sName, Vector3 v3fPosition, float fRange)
        {
            bool bResult = base.Init(world, sName);

            Position = v3fPosition;
            m_fRange = fRange;

            return bResult;
        }

        public void AddWayPoint(Vector3 v3fPosition)
        {
            m_aWayPoints.Add(v3fPosition);
        }

        /// <summary>
        /// Moves toward the current waypoint; on reaching it the next one is taken, and after the
        /// last the first.
        /// </summary>
        public override void Update(float fElapsedSec)
        {
            if (m_aWayPoints.Count > 0)
            {
                Vector3 v3fToWayPoint = m_aWayPoints[m_iCurrentWayPoint] - Position;
                float fDistance = v3fToWayPoint.Length();
                float fStep = m_fSpeed * fElapsedSec;

                if (fDistance <= fStep)
                {
                    Position = m_aWayPoints[m_iCurrentWayPoint];
                    m_iCurrentWayPoint = (m_iCurrentWayPoint + 1) % m_aWayPoints.Count;
                }
                else
                {
                    Position += v3fToWayPoint * (fStep / fDistance);
                }
            }
        }
    }
}
