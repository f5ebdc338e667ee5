using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace TalbeNor
{
    /// <summary>
    /// A gamer's avatar: drawn by an AvatarRenderer with the active camera, animated with one of
    /// the preset animations. Its position is moved by its owner (Player), not by Update.
    /// </summary>
    public class Avatar : Entity
    {
        /// <summary>
        /// The preset each EAnimationType plays, indexed by the enum.
        /// </summary>
        private static readonly AvatarAnimationPreset[] s_aAnimationPresets =
        {
            AvatarAnimationPreset.Stand0,       // FlyHandsBack
            AvatarAnimationPreset.Celebrate,    // FlyHandsUp
            AvatarAnimationPreset.Stand1,       // TurnRight
            AvatarAnimationPreset.Stand2,       // TurnLeft
            AvatarAnimationPreset.Stand3,       // TurnUpDown
            AvatarAnimationPreset.Wave,         // Waving
            AvatarAnimationPreset.Wave          // WavingLoop
        };

        private static readonly AvatarAnimationPreset[] s_aIdlePresets =
        {
            AvatarAnimationPreset.Stand4, AvatarAnimationPreset.Stand5,
            AvatarAnimationPreset.Stand6, AvatarAnimationPreset.Stand7
        };

        private AvatarRenderer m_AvatarRenderer;
        private AvatarAnimation m_AvatarAnimation;
        private EAnimationType m_eAnimationType;
        private Random m_Random;

        /// <summary>
        /// What the loading screen shows under "Loading...".
        /// </summary>
        public string LoadingText
        {
            get
            {
                string sText = "Avatar ready";
                if (m_AvatarRenderer.State == AvatarRendererState.Loading)
                {
                    sText = "Loading avatar...";
                }
                else if (m_AvatarRenderer.State == AvatarRendererState.Unavailable)
                {
                    sText = "Avatar unavailable";
                }
                return sText;
            }
        }

        public Avatar()
        {
            m_AvatarRenderer = null;
            m_AvatarAnimation = null;
            m_eAnimationType = EAnimationType.FlyHandsBack;
            m_Random = new Random();
        }

        /// <summary>
        /// Without a renderer one is made from the description. The world may be null and set
        /// later with SetWorld.
        /// </summary>
        public bool Init(World world, ContentManager content, AvatarRenderer avatarRenderer, AvatarDescription avatarDescription)
        {
            bool bResult = base.Init(world, "Avatar");

            m_AvatarRenderer = avatarRenderer;
            if (m_AvatarRenderer == null)
            {
                m_AvatarRenderer = new AvatarRenderer(avatarDescription);
            }
            m_AvatarAnimation = new AvatarAnimation(s_aAnimationPresets[(int)m_eAnimationType]);

            return bResult;
        }

        public void SetWorld(World world)
        {
            m_World = world;
        }

        public void SetAvatarDescription(AvatarDescription avatarDescription)
        {
            m_AvatarRenderer.Dispose();
            m_AvatarRenderer = new AvatarRenderer(avatarDescription);
        }

        /// <summary>
        /// The animation restarts only when the type changes.
        /// </summary>
        public void SetAnimation(EAnimationType eAnimationType)
        {
            if (eAnimationType != m_eAnimationType)
            {
                m_eAnimationType = eAnimationType;
                m_AvatarAnimation = new AvatarAnimation(s_aAnimationPresets[(int)m_eAnimationType]);
            }
        }

        public EAnimationType GetAnimationType()
        {
            return m_eAnimationType;
        }

        /// <summary>
        /// Only Waving plays once; every other animation loops and never finishes.
        /// </summary>
        public bool CurrentAnimHasFinished()
        {
            return m_AvatarAnimation.CurrentPosition >= m_AvatarAnimation.Length;
        }

        public void SetRandomIdle()
        {
            m_AvatarAnimation = new AvatarAnimation(s_aIdlePresets[m_Random.Next(s_aIdlePresets.Length)]);
        }

        /// <summary>
        /// Advances the animation only: the owner moves the avatar.
        /// </summary>
        public override void Update(float fElapsedSec)
        {
            m_AvatarAnimation.Update(TimeSpan.FromSeconds(fElapsedSec), m_eAnimationType != EAnimationType.Waving);
        }

        public void Draw()
        {
            Camera camera = m_World.GetActiveCamera();

            m_AvatarRenderer.World = SceneObject.GetWorldMatrix(this);
            m_AvatarRenderer.View = camera.GetViewMatrix();
            m_AvatarRenderer.Projection = camera.m_ProjMatrix;
            m_AvatarRenderer.Draw(m_AvatarAnimation.BoneTransforms, m_AvatarAnimation.Expression);
        }
    }
}
