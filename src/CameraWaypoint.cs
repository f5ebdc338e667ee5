using System;
using System.Collections.Generic;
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
    /// Simple structure to contain waypoints
    /// </summary>
    struct Waypoint
    {
        /// <summary>
        /// Plain value type, so copies such as m_LastWayPoint do not change with the list entries.
        /// Both AddWayPoint overloads check m_fFov against the open range (0, 360).
        /// </summary>
        public Vector3 m_v3fPosition;
        public Vector3 m_v3fTarget;
        public float m_fFov;
        public bool m_bStop;

        public Waypoint(Vector3 v3fPosition, Vector3 v3fTarget, float fFov, bool bStop)
        {
            m_bStop = bStop;
            m_fFov = fFov;
            m_v3fPosition = v3fPosition;
            m_v3fTarget = v3fTarget;
        }
    }

    /// <summary>
    /// Modified Camera class which implementes a custom camera path. Waypoints are
    /// added through a Blender module which exports any dummy objects named 
    ///     camera_x_y_target.
    /// AddWayPoint will only add these dummies to the list of waypoints if the ModelBone
    /// passed to it has an name that matches these criteria. As such, managed & unmanaged
    /// bones can be distinguished & added into the same list. A CameraWaypoint will then
    /// move along the path of waypoints, at a speed determined by the user.
    /// </summary>
    class CameraWaypoint:Camera
    {
        #region Useful sub-member data
        /// <summary>
        /// Storage for waypoints
        /// </summary>
        protected List<Waypoint> m_aWayPoints;
        
        /// <summary>
        /// Determines whether this camera is moving. This is a control pointer by the 
        /// camera itself
        /// </summary>
        private bool m_bIsMoving;
        
        /// <summary>
        /// Speed at which the camera moves towards the target
        /// </summary>
        private float m_fMovingSpeed;

        /// <summary>
        /// Index of the waypoint towards which the camera moves
        /// </summary>
        private int m_iCurrentWaypoint;

        /// <summary>
        /// Previous waypoint from which the camera moved
        /// </summary>
        private Waypoint m_LastWayPoint;
        #endregion

        /// <summary>
        /// Object constructor
        /// </summary>
        public CameraWaypoint()
        {
            // Not moving until a waypoint is added. Index 0 is the first leg's destination.
            m_aWayPoints = new List<Waypoint>();
            m_bIsMoving = false;
            m_fMovingSpeed = 0.0f;
            m_iCurrentWaypoint = 0;
        }

        /// <summary>
        /// Override the camera init to include the current position as the first waypoint.
        /// The camera is tagged as not moving afterwards.
        /// </summary>
        /// <param name="world">World this camera belongs to.</param>
        /// <param name="sName">Name of the camera.</param>
        /// <returns>true on success, false otherwise.</returns>
        public override bool Init(World world, string sName)
        {
            // base.Init runs first, so the waypoint below records the position, target and FOV
            // left by base initialisation. The waypoint is added even if base.Init fails.
            bool bRetVal = base.Init(world, sName);
            AddWayPoint(Position, m_v3fTarget, FOV, true);
            m_LastWayPoint = m_aWayPoints[0];
            // AddWayPoint sets moving to true, so clear it here and the camera waits at its start
            // point.
            m_bIsMoving = false;
            if (bRetVal)
                FOV = m_aWayPoints[0].m_fFov;
            return bRetVal;
        }


        /// <summary>
        /// Specific initializer from the camera waypoint file. Creates the
        /// required camera, moves it to the first Waypoint, and tags it as not
        /// moving. The camera can't start moving unless it gets a speed assigned externally. 
        /// This internal initialization should rarely be used, as animated cameras mostly need
        /// some form of external triggers.
        /// </summary>
        /// <param name="world">World the camera is part of</param>
        /// <param name="sName">Name of the camera</param>
        /// <param name="dummyPosition">ModelBone containing the position for this waypoint</param>
        /// <param name="dummyTarget">ModelBone containing the target for this waypoint</param>
        /// <returns>true on success, false otherwise</returns>
        public bool Init(World world, string sName, ModelBone dummyPosition, ModelBone dummyTarget)
        {
            bool bRetVal = base.Init(world, sName);
            // Places the camera exactly on the first dummy, so the first leg has zero length.
            Position = dummyPosition.Transform.Translation;
            m_v3fTarget = dummyTarget.Transform.Translation;

            // A failed base initialisation still fails the camera once the waypoint is added.
            bRetVal = AddWayPoint(dummyPosition, dummyTarget) && bRetVal;
            m_bIsMoving = false;
            if (bRetVal)
            {
                m_LastWayPoint = m_aWayPoints[0];
                FOV = m_aWayPoints[0].m_fFov;
            }
            return bRetVal;
        }

        /// <summary>
        /// Set the speed at which the camera should move towards the next target.
        /// A value of zero will stop the camera.
        /// </summary>
        /// <param name="fSpeed">New speed</param>
        public void SetSpeed(float fSpeed)
        {
            // Each second the camera moves speed × the whole leg vector, so a leg takes 1 / speed
            // seconds; 0.5 gives two seconds. Zero halts motion but leaves m_bIsMoving set.
            m_fMovingSpeed = fSpeed;
        }

        /// <summary>
        /// Add a waypoint to a camera's path. Position, target, FOV and stopping
        /// variables are stored as contained in the dummy object.
        /// First some basic file checks are performed, then the waypoint that 
        /// corresponds to the dummy position is added.
        /// </summary>
        /// <param name="dummyPosition">ModelBone of the position that defines the next waypoint (target position)</param>
        /// <param name="dummyTarget">ModelBone of the dummy defining the target for the next waypoint (target target)</param>
        /// <returns>true if the waypoint was added successfully</returns>
        public bool AddWayPoint(ModelBone dummyPosition, ModelBone dummyTarget)
        {
            bool bSuccess = true;
            Waypoint wpt;

            /// Position & Target are easy - convert translation vector into Vec3
            wpt.m_v3fPosition = dummyPosition.Transform.Translation;
            wpt.m_v3fTarget = dummyTarget.Transform.Translation;
            wpt.m_bStop = false;
            wpt.m_fFov = FOV;

            /// The FOV is read from the fifth component of the name, if present
            string sTemp = dummyPosition.Name;
            // For a name like camera_1_2_target_45 the fifth component is 45. Names with fewer
            // than five components keep the camera's current FOV and skip the range check.
            string[] sElements = sTemp.Split('_');
            if (sElements.Length > 4)
            {
                string sFOV = sElements[4];
                // Place value of the leading digit: "45" starts at 10 and gives 4 × 10 + 5 × 1 =
                // 45. An empty component gives (int)0.1 = 0, so the FOV stays 0 and fails the
                // check.
                int iMod = (int)Math.Pow(10, sFOV.Length - 1);
                wpt.m_fFov = 0.0f;
                foreach (char ch in sFOV)
                {
                    // A non-digit yields -1 here and subtracts its place value, so "4a" gives 40 −
                    // 1 = 39.
                    int iTemp = (int)(char.GetNumericValue(ch));
                    wpt.m_fFov += iMod * iTemp;
                    iMod = iMod/10;
                }
                /// Out-of-range FOV values keep the waypoint out of the list
                bSuccess = wpt.m_fFov > 0 && wpt.m_fFov < 360;
            }

            if(bSuccess)
            {
                m_aWayPoints.Add(wpt);
                // Any added waypoint restarts movement.
                m_bIsMoving = true;
            }

            return bSuccess;
        }

        /// <summary>
        /// Overload, at convenience position and target are defined in global space. Also FOV and Stop.
        /// Position, Target and FOV can be forced to a user input.
        /// </summary>
        /// <param name="v3fPosition">New waypoint position</param>
        /// <param name="v3fTarget">New waypoint target</param>
        /// <param name="fFov">Field of view. Useful for goody zoom. Careful, world is 1:1000 re: m:km</param>
        /// <param name="bStop">Camera will stop when arrived at target (for wait to next event)</param>
        public void AddWayPoint(Vector3 v3fPosition, Vector3 v3fTarget, float fFov, bool bStop)
        {
            Waypoint dWpt;

            dWpt.m_v3fPosition = v3fPosition;
            dWpt.m_v3fTarget = v3fTarget;
            dWpt.m_bStop = bStop;
            // Out-of-range values fall back to the camera's current FOV.
            dWpt.m_fFov = (fFov > 0 && fFov < 360) ? fFov : FOV;

            m_aWayPoints.Add(dWpt);
            m_bIsMoving = true;
        }

        /// <summary>
        /// Main Camera->Update function compensated for moving capability.
        /// Camera moves at the defined speed towards the current target. When all the waypoints
        /// are exhausted, the camera stops where it is. Mostly useful function to check the
        /// consistency of the dummies in the model file. Should not be used in game play as the
        /// list of Waypoints will not be reinitialized.
        /// </summary>
        /// <param name="fElapsedSec">Seconds that have passed since last update</param>
        public override void Update(float fElapsedSec)
        {
            if(m_bIsMoving)
            {
                // Index 0 is the point recorded by Init, where the camera already sits. The first
                // update therefore arrives at once and moves on to index 1.
                Vector3 v3fDesiredPos = m_aWayPoints[m_iCurrentWaypoint].m_v3fPosition;
                Vector3 v3fDesiredTarget = m_aWayPoints[m_iCurrentWaypoint].m_v3fTarget;
                // Steps are a fraction of the full leg, not of the remaining distance. A 10-unit
                // leg at speed 1 and 1/60 s advances about 0.17 units per frame, and arrival is
                // detected when a step lands within 0.1 of the waypoint or passes it.
                Position += (v3fDesiredPos - m_LastWayPoint.m_v3fPosition) * fElapsedSec * m_fMovingSpeed;
                m_v3fTarget += (v3fDesiredTarget - m_LastWayPoint.m_v3fTarget) * fElapsedSec * m_fMovingSpeed;
                // Only the position is tested; the target just moves by the same fraction of its
                // own leg.
                if (Vector3.Distance(Position, v3fDesiredPos) < 0.1f ||
                    Vector3.Distance(Position, m_LastWayPoint.m_v3fPosition) >= Vector3.Distance(v3fDesiredPos, m_LastWayPoint.m_v3fPosition))
                {
                    // At target, move to next,or stop moving
                    if (m_aWayPoints.Count == 1)
                    {
                        Position = v3fDesiredPos;
                        m_v3fTarget = v3fDesiredTarget;
                        m_LastWayPoint.m_v3fPosition = Position;
                        m_LastWayPoint.m_v3fTarget = m_v3fTarget;
                        m_bIsMoving = false;
                    }
                    else
                    {
                        // The next leg starts from where the camera actually is, not from the
                        // exact waypoint.
                        m_LastWayPoint.m_v3fPosition = Position;
                        m_LastWayPoint.m_v3fTarget = m_v3fTarget;
                        if (m_iCurrentWaypoint == m_aWayPoints.Count - 1)
                        {
                            // The path does not loop. After the last waypoint the camera stays
                            // where it is until a waypoint is added.
                            m_bIsMoving = false;
                        }
                        else
                        {
                            // The index is below Count − 1 here, so this gives the next index.
                            m_iCurrentWaypoint = (m_aWayPoints.Count + m_iCurrentWaypoint + 1) % m_aWayPoints.Count;
                        }
                    }

                }
            }
            // Runs whether or not the camera moved this frame.
            base.Update(fElapsedSec);            
        }
    }
}
