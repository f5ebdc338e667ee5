/*
 * Wraps one avatar for a local player. Init either takes a supplied avatar or creates one in the
 * World, applies the signed-in gamer's avatar look or a random one, and places it at the spawn
 * point. Update runs each frame: it eases roll (Z) and pitch (X) back toward zero, then moves the
 * avatar by its velocity while pulling it softly back inside a box set by SetLimits. The match
 * score lives here and is reset by Clear, which runs from the constructor, Init and End.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace TalbeNor
{
    class Player
    {
        private String m_sName;

        private Avatar m_Avatar;    
        private Int64 m_iMatchScore;    // Score in current level...

        private Vector3 m_v3fSpawnPos;
        /// <summary>
        /// Packed by SetLimits as X = horizontal half-width, Y = vertical radius and Z = vertical
        /// base. Init sets all three to 1.
        /// </summary>
        private Vector3 m_v3fLimits;
        
        /// <summary>
        /// While false, Update caps roll being eased back at 45 degrees either side, so Z is forced
        /// into 315..360 or 0..45. Pitch is capped this way whatever this flag holds.
        /// </summary>
        public bool m_bUnlockRotationAtLevel10;

        public bool m_bGamerAvatarLoaded;

        private float m_fInertia = 0.85f;

        private World m_World;
        public PlayerIndex m_PlayerIndex;

        public Player()
        {
            // The constructor only clears fields, leaving m_Avatar null. Init must run before any
            // method that reads or writes the avatar.
            End();
        }

        public virtual bool Init(String sName, PlayerIndex playerIndex, World world, Vector3 v3fSpawnPos, Avatar avatar)
        {
            bool bReturn = true;

            Clear();


            m_v3fSpawnPos = v3fSpawnPos;
            m_World = world;
            m_bUnlockRotationAtLevel10 = false;
            m_v3fLimits = new Vector3(1.0f, 1.0f, 1.0f);
            m_PlayerIndex = playerIndex;

            // This random description is used only when no avatar is passed in.
            AvatarDescription avatarDescription = AvatarDescription.CreateRandom();
            if (avatar != null)
            {
                m_Avatar = avatar;
                m_Avatar.SetWorld(m_World);

                // A supplied avatar is rebound to this world and added to the World's player
                // avatar list, so World updates and draws it.
                m_World.AddPlayerAvatar(m_Avatar);
            }
            else
            {
                m_Avatar = m_World.AddPlayerAvatar(avatarDescription);
            }
            // This must come after m_Avatar is assigned, because it writes the description into
            // that avatar.
            SetGamerAvatar(m_PlayerIndex);

            m_Avatar.Position = m_v3fSpawnPos;
            m_Avatar.Scale = 1.0f;

            m_bGamerAvatarLoaded = false;

            m_sName = sName;

            return bReturn;
        }

        public virtual void End()
        {
            Clear();
        }

        private void Clear()
        {
            m_Avatar = null;
            m_iMatchScore = 0;
        }

        public void SetGamerAvatar(PlayerIndex playerIndex)
        {
            m_PlayerIndex = playerIndex;

            // get the tag from gamer or something not from random constantly but from the same as Gamer has
            AvatarDescription avatarDescription = null;
            // Stops at the first signed-in gamer on this controller. If no gamer matches, or the
            // gamer's description is not valid, a random description is used instead.
            for (int i = 0; avatarDescription == null && i < Gamer.SignedInGamers.Count; ++i)
            {
                if (Gamer.SignedInGamers[i].PlayerIndex == m_PlayerIndex)
                {
                    avatarDescription = Gamer.SignedInGamers[i].Avatar;
                }
            }

            if (avatarDescription == null || !avatarDescription.IsValid)
            {
                avatarDescription = AvatarDescription.CreateRandom();
            }

            m_Avatar.SetAvatarDescription(avatarDescription);
            
            m_bGamerAvatarLoaded = true;
        }

        public String GetName()
        {
            return m_sName;
        }

        public Avatar GetAvatar()
        {
            return m_Avatar;
        }

        public Vector3 GetSpawnPos()
        {
            return m_v3fSpawnPos;
        }

        public Vector3 GetPosition()
        {
            return m_Avatar.Position;
        }

        public void SetPosition(Vector3 v3fNewPos)
        {
            m_Avatar.Position = v3fNewPos;
        }

        public Vector3 GetRotation()
        {
            // The avatar's stored yaw carries an extra 90 degrees, which GetRotation removes and
            // SetRotation adds. For example, SetRotation(0,0,0) stores Y = 90, and GetRotation
            // then returns Y = 0.
            return m_Avatar.Rotation - Vector3.UnitY * 90.0f;
        }

        public void SetRotation(Vector3 v3fRotation)
        {
            m_Avatar.Rotation = v3fRotation + Vector3.UnitY * 90.0f;
        }

        public Int64 GetMatchScore()
        {
            return m_iMatchScore;
        }

        public void SetMatchScore(int iMatchScore)
        {
            m_iMatchScore = iMatchScore;
        }

        public void AddScore(int iScore)
        {
            m_iMatchScore += iScore;
        }

        public void Spawn()
        {
            // Returns the avatar to the stored spawn point, stops it and starts the flying pose.
            // The overload below first replaces the stored point.
            m_Avatar.Position = m_v3fSpawnPos;
            m_Avatar.Velocity = new Vector3(0.0f, 0.0f, 0.0f);
            m_Avatar.SetAnimation(EAnimationType.FlyHandsBack);
        }

        public void Spawn(Vector3 v3fSpawnPos)
        {
            m_v3fSpawnPos = v3fSpawnPos;
            Spawn();
        }

        public void SetLimits(float fXRadius, float fYRadius, float fYBase)
        {
            m_v3fLimits = new Vector3(fXRadius, fYRadius, fYBase);
        }

        public bool CanDoActions()
        {
            bool bReturn = true;

            return bReturn;
        }

        public void ForceIdle()
        {
            m_Avatar.SetRandomIdle();
        }

        public void Update(float fElapsedSec)
        {
            // Degrees per second. At 60 frames per second (fElapsedSec ≈ 0.0167), each frame eases
            // a tilt by about 3.3 degrees.
            float fRotationSpeed = 200.0f;

            Vector3 newRotation;
            Vector3 newRotation2;

            // An angle at or above 180 counts as a negative tilt and is increased until it passes
            // 360, then snaps to 0. An angle between 0.01 and 180 is decreased toward 0. With the
            // lock on, Z = 200 jumps straight to 315, and Z = 350 becomes about 353.3.
            if (m_Avatar.Rotation.Z >= 180.0f)
            {
                newRotation = m_Avatar.Rotation + Vector3.UnitZ * fElapsedSec * fRotationSpeed;
                if (!m_bUnlockRotationAtLevel10 && newRotation.Z < 315)
                    newRotation.Z = 315;
                if (newRotation.Z > 360.0f)
                    newRotation.Z = 0.0f;
                m_Avatar.Rotation = newRotation;
            }
            else if ( m_Avatar.Rotation.Z > 0.01f &&
                      m_Avatar.Rotation.Z < 180.0f)
            {
                newRotation2 = m_Avatar.Rotation - Vector3.UnitZ * fElapsedSec * fRotationSpeed;
                // With the lock on, a roll of 90 first drops to about 86.7 and is then capped at
                // 45.
                if (!m_bUnlockRotationAtLevel10 && newRotation2.Z > 45)
                    newRotation2.Z = 45;
                if (newRotation2.Z < 0.0f)
                    newRotation2.Z = 0.0f;
                m_Avatar.Rotation = newRotation2;
            }

            // Pitch is eased the same way, but its 315 and 45 caps ignore
            // m_bUnlockRotationAtLevel10.
            if (m_Avatar.Rotation.X >= 180.0f)
            {
                newRotation = m_Avatar.Rotation + Vector3.UnitX * fElapsedSec * fRotationSpeed;
                if (newRotation.X < 315)
                    newRotation.X = 315;
                if (newRotation.X > 360.0f)
                    newRotation.X = 0.0f;
                m_Avatar.Rotation = newRotation;
            }
            else if ( m_Avatar.Rotation.X > 0.01f &&
                      m_Avatar.Rotation.X < 180.0f)
            {
                newRotation2 = m_Avatar.Rotation - Vector3.UnitX * fElapsedSec * fRotationSpeed;
                if (newRotation2.X > 45)
                    newRotation2.X = 45;
                if (newRotation2.X < 0.0f)
                    newRotation2.X = 0.0f;
                m_Avatar.Rotation = newRotation2;
            }


            Vector3 v3fNewPos = m_Avatar.Position;
            // Velocity is applied per second and scaled by 75 before being added to the position.
            v3fNewPos += m_Avatar.Velocity * fElapsedSec * 75.0f;

            Vector3 v3fNewPosLimited = v3fNewPos;
            // Horizontal range is -X..X of m_v3fLimits.
            if (v3fNewPos.X < -m_v3fLimits.X)
                v3fNewPosLimited.X = -m_v3fLimits.X;
            else if (v3fNewPos.X > m_v3fLimits.X)
                v3fNewPosLimited.X = m_v3fLimits.X;

            // Vertical range runs from Z - Y up to (Z + Y) * 2. With the default limits (1,1,1),
            // that is 0 to 4.
            if (v3fNewPos.Y < (m_v3fLimits.Z - m_v3fLimits.Y))
                v3fNewPosLimited.Y = (m_v3fLimits.Z - m_v3fLimits.Y);
            else if (v3fNewPos.Y > (m_v3fLimits.Z + m_v3fLimits.Y) * 2.0f)
                v3fNewPosLimited.Y = (m_v3fLimits.Z + m_v3fLimits.Y) * 2.0f;

            // Pos algo
            m_Avatar.Position = Vector3.Lerp(v3fNewPos, v3fNewPosLimited, 0.05f);
        }

    }
}
