/*
 * Positions a look-at camera and supplies view and projection matrices, including a separate view
 * for each eye in stereo rendering. Init must run before any FOV, NearDist or FarDist assignment,
 * because each one rebuilds the projection from the world's graphics viewport. Update caches the
 * mono view from Position, the target and the up vector. GetViewMatrix and GetPosition then read
 * StereoPass and return either that cached view or one shifted sideways by the stereo offset, with
 * the two eyes on opposite sides.
 */
using System;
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
    public class Camera : Entity
    {
        public Vector3 m_v3fTarget;
        public Matrix m_ProjMatrix;

        private Matrix m_ViewMatrix;
        /// <summary>
        /// An entry's place in this array is the format's numeric value, because
        /// GetStereoTextureName indexes it with the cast enum.
        /// </summary>
        private string[] asCameraStereoNames = { "glasses", "stereo_LR", "stereo_UD", "stereo_HInt", "stereo_VInt", "stereo_matrix" };

        protected ECameraType m_eCameraType;
        private ECameraStereoPass m_eStereoPass;
        private float m_fStereoOffset;

        private float m_fNearDist;
        private float m_fFarDist;
        private float m_fFOV;
        private Vector3 m_v3fUpVector;

        public string GetStereoTextureName(ECameraStereoFormat eFormat)
        {
            // An out-of-range format returns an error text instead of a name: a format value of 2
            // returns "stereo_UD", while -1 returns the message naming the valid range.
            int iFormat = (int)eFormat;
            int iLimit = (int)ECameraStereoFormat.STEREO_MAX_FORMATS;
            string sMessage = "INVALID_TEXTURE_FORMAT BETWEEN " + 0 + " AND " + iLimit + "; RECEIVED " + iFormat;
            if (iFormat >= 0 && iFormat < iLimit)
            {
                sMessage = asCameraStereoNames[iFormat];
            }
            return (sMessage);
        }

        public ECameraStereoPass StereoPass { get { return m_eStereoPass; } set { m_eStereoPass = value; } }
        public float StereoOffset { get { return m_fStereoOffset; } set { m_fStereoOffset = value; } }

        /// <summary>
        /// Re-assigning FOV to itself rebuilds m_ProjMatrix, so a new clip distance takes effect at
        /// once.
        /// </summary>
        public float NearDist { get { return m_fNearDist; } set { m_fNearDist = value; FOV = m_fFOV; } }
        public float FarDist { get { return m_fFarDist; } set { m_fFarDist = value; FOV = m_fFOV; } }
        public float FOV
        {
            get
            {
                return m_fFOV;
            }
            set
            {
                m_fFOV = value;
                // The angle is stored in degrees and converted here. The aspect ratio comes from
                // the current viewport, so m_World must already have been set by Init.
                m_ProjMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(m_fFOV), m_World.m_Graphics.GraphicsDevice.Viewport.AspectRatio, m_fNearDist, m_fFarDist);
            }
        }
        public Vector3 UpVector { get { return m_v3fUpVector; } set { m_v3fUpVector = value; } }

        public Camera()
        {
            m_World = null;

            m_v3fTarget = Vector3.Zero;
            m_v3fTarget.Z -= 1;

            m_eStereoPass = ECameraStereoPass.STEREO_PASS_NONE;
            // Negative by default; the sign decides which eye goes to which side, as traced in
            // GetPosition.
            m_fStereoOffset = -0.073f;
            m_fFOV = 60.0f;
            m_fNearDist = 1.0f;
            m_fFarDist = 1000.0f;
            m_v3fUpVector = Vector3.Up;

            m_ProjMatrix = Matrix.Identity;
            m_ViewMatrix = Matrix.Identity;

            // Set the default camera type
            m_eCameraType = ECameraType.CAMERA_TYPE_WAYPOINT;
        }

        /// <summary>
        /// base.Init runs first so that m_World is set before the FOV assignment builds the
        /// projection from the viewport.
        /// </summary>
        public override bool Init(World world, string sName)
        {
            // Superclass
            bool bResult = base.Init(world, sName);

            // Set defaults
            FOV = m_fFOV;
            // The target starts one unit down -Z from the position, so the look-at is valid at once.
            m_v3fTarget = Position - Vector3.UnitZ;
            UpVector = Vector3.UnitY;

            // PAY PENULTIMATE HOMAGE TO THE ALMIGHTY ERROR RETURN CODE
            return(bResult);
        }

        /// <summary>
        /// Does not call base.Update, so velocity and acceleration are not applied to the camera
        /// here.
        /// </summary>
        public override void Update(float fElapsedSec)
        {
            // The view matrix is where our eyes are as well as our eye's lens
            m_ViewMatrix = Matrix.CreateLookAt(Position, m_v3fTarget, m_v3fUpVector);
        }


        public Matrix GetViewMatrix()
        {
            Matrix matrix_out = Matrix.Identity;
            switch (m_eStereoPass)
            {
                // The left eye negates the offset, so the two eyes sit symmetrically on either
                // side of Position.
                case ECameraStereoPass.STEREO_PASS_LEFT:
                    matrix_out = GetViewMatrixStereo(-m_fStereoOffset);
                    break;
                case ECameraStereoPass.STEREO_PASS_RIGHT:
                    matrix_out = GetViewMatrixStereo(m_fStereoOffset);
                    break;
                case ECameraStereoPass.STEREO_PASS_NONE:
                default:
                    matrix_out = m_ViewMatrix;
                    break;
            }
            return (matrix_out);
        }

        public Vector3 GetPosition()
        {
            Vector3 v3fPos = Vector3.Zero;

            Vector3 v3fDir = m_v3fTarget - Position;
            // Crossing the up vector with the view direction gives the sideways axis. With up
            // (0,1,0) and a target straight down -Z, the axis is (-1,0,0), so the default offset
            // of -0.073 puts the left eye at X-0.073 and the right eye at X+0.073. The direction
            // must not be parallel to the up vector, or the cross is zero and normalizing it gives
            // no usable axis.
            Vector3 v3fCross = Vector3.Cross(m_v3fUpVector, v3fDir);
            v3fCross.Normalize();

            // Applies the shift whether or not the world has stereo enabled, unlike
            // GetViewMatrixStereo.
            switch (m_eStereoPass)
            {
                case ECameraStereoPass.STEREO_PASS_LEFT:
                    v3fPos = Position + v3fCross * -m_fStereoOffset;
                        break;
                case ECameraStereoPass.STEREO_PASS_RIGHT:
                    v3fPos = Position + v3fCross * m_fStereoOffset;
                        break;
                case ECameraStereoPass.STEREO_PASS_NONE:
                default:
                    v3fPos = Position;
                    break;
            }
            return (v3fPos);
        }

        private Matrix GetViewMatrixStereo(float fOffset)
        {
            Matrix matrix_out = Matrix.Identity;
            
            // With stereo off, the per-eye offset is dropped and the view cached by Update is
            // returned.
            if (m_World.IsStereoEnabled())
            {
                Vector3 v3fDir = m_v3fTarget - Position;
                Vector3 v3fCross = Vector3.Cross(m_v3fUpVector, v3fDir);
                v3fCross.Normalize();

                Vector3 v3fPos = Position + v3fCross * fOffset;

                // The shifted eye still looks at the same target, so the two views converge on it
                // rather than staying parallel.
                matrix_out = Matrix.CreateLookAt(v3fPos, m_v3fTarget, m_v3fUpVector);
            }
            else
            {
                matrix_out = m_ViewMatrix;
            }

            return (matrix_out);
        }
    }
}
