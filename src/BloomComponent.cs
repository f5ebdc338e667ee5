#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace TalbeNor
{
    /// <summary>
    /// Post-process glow drawn over the finished frame: the parts brighter than the threshold
    /// are extracted into a half-size target, blurred there with a Gaussian filter horizontally
    /// and then vertically, and added back onto the original frame in the back buffer.
    /// </summary>
    public class BloomComponent : DrawableGameComponent
    {
        #region Fields

        /// <summary>
        /// Taps of the blur filter: the centre and seven on each side. The blur effect takes
        /// this many weights and offsets.
        /// </summary>
        private const int m_iBlurSampleCount = 15;

        private SpriteBatch m_SpriteBatch;
        private Effect m_EffectExtract;                     // Keeps what is over the threshold
        private Effect m_EffectBlur;                        // One-direction Gaussian blur
        private Effect m_EffectCombine;                     // Adds the glow to the frame
        private ResolveTexture2D m_ResolveTarget;           // Copy of the finished frame
        private RenderTarget2D m_RenderTarget1;             // Half size: extract, then final blur
        private RenderTarget2D m_RenderTarget2;             // Half size: horizontal blur
        private int m_iWidth;                               // Back buffer size
        private int m_iHeight;
        private int m_iHalfWidth;                           // Size of the two targets
        private int m_iHalfHeight;
        private BloomSettings m_Settings;

        #endregion

        public BloomSettings Settings
        {
            get { return m_Settings; }
            set { m_Settings = value; }
        }

        #region Initialization

        public BloomComponent(Game game)
            : base(game)
        {
            m_Settings = BloomSettings.PresetSettings[0];
        }

        /// <summary>
        /// Loads the three effects and makes the frame copy and the two half-size targets.
        /// </summary>
        protected override void LoadContent()
        {
            ContentManager content = Game.Content;

            m_SpriteBatch = new SpriteBatch(GraphicsDevice);

            m_EffectExtract = content.Load<Effect>("Effects\\BloomExtract");
            m_EffectBlur = content.Load<Effect>("Effects\\GaussianBlur");
            m_EffectCombine = content.Load<Effect>("Effects\\BloomCombine");

            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            SurfaceFormat format = pp.BackBufferFormat;
            m_iWidth = pp.BackBufferWidth;
            m_iHeight = pp.BackBufferHeight;
            m_iHalfWidth = m_iWidth / 2;
            m_iHalfHeight = m_iHeight / 2;

            m_ResolveTarget = new ResolveTexture2D(GraphicsDevice, m_iWidth, m_iHeight, 1, format);
            m_ResolveTarget.Name = "Bloom ResolveTarget";

            m_RenderTarget1 = new RenderTarget2D(GraphicsDevice, m_iHalfWidth, m_iHalfHeight, 1, format);
            m_RenderTarget1.Name = "Bloom RenderTarget 1";
            m_RenderTarget2 = new RenderTarget2D(GraphicsDevice, m_iHalfWidth, m_iHalfHeight, 1, format);
            m_RenderTarget2.Name = "Bloom RenderTarget 2";
        }

        protected override void UnloadContent()
        {
            m_ResolveTarget.Dispose();
            m_RenderTarget1.Dispose();
            m_RenderTarget2.Dispose();

            m_SpriteBatch.Dispose();
        }

        #endregion

        #region Draw

        /// <summary>
        /// Runs the four passes over what the other components have drawn into the back buffer.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice l_Device = GraphicsDevice;

            // Copy the finished frame, so it can be read as a texture.
            l_Device.ResolveBackBuffer(m_ResolveTarget);

            // Pass 1: keep only what is brighter than the threshold, at half size.
            m_EffectExtract.Parameters["BloomThreshold"].SetValue(m_Settings.BloomThreshold);
            DrawIntoTarget(m_ResolveTarget, m_RenderTarget1, m_EffectExtract);

            // Pass 2: blur horizontally from target 1 into target 2.
            SetBlurEffectParameters(1.0f / (float)m_iHalfWidth, 0.0f);
            DrawIntoTarget(m_RenderTarget1.GetTexture(), m_RenderTarget2, m_EffectBlur);

            // Pass 3: blur vertically from target 2 back into target 1.
            SetBlurEffectParameters(0.0f, 1.0f / (float)m_iHalfHeight);
            DrawIntoTarget(m_RenderTarget2.GetTexture(), m_RenderTarget1, m_EffectBlur);

            // Pass 4: add the blurred glow (the sprite texture) to the original frame (sampler 1)
            // in the back buffer.
            m_EffectCombine.Parameters["BloomIntensity"].SetValue(m_Settings.BloomIntensity);
            m_EffectCombine.Parameters["BaseIntensity"].SetValue(m_Settings.BaseIntensity);
            m_EffectCombine.Parameters["BloomSaturation"].SetValue(m_Settings.BloomSaturation);
            m_EffectCombine.Parameters["BaseSaturation"].SetValue(m_Settings.BaseSaturation);

            l_Device.Textures[1] = m_ResolveTarget;
            DrawFullscreenQuad(m_RenderTarget1.GetTexture(), m_iWidth, m_iHeight, m_EffectCombine);

            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws the texture through the effect into the whole render target, then sets the back
        /// buffer again, which resolves the target so its texture can be read.
        /// </summary>
        private void DrawIntoTarget(Texture2D texture, RenderTarget2D renderTarget, Effect effect)
        {
            GraphicsDevice.SetRenderTarget(0, renderTarget);

            DrawFullscreenQuad(texture, m_iHalfWidth, m_iHalfHeight, effect);

            GraphicsDevice.SetRenderTarget(0, null);
        }

        /// <summary>
        /// Draws the texture stretched over a width x height quad with each pass of the effect.
        /// </summary>
        private void DrawFullscreenQuad(Texture2D texture, int iWidth, int iHeight, Effect effect)
        {
            // Immediate mode draws the sprite while the pass is active; SaveStateMode.None leaves
            // the effect's render states alone.
            m_SpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);

            effect.Begin();

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();

                m_SpriteBatch.Draw(texture, new Rectangle(0, 0, iWidth, iHeight), Color.White);

                pass.End();
            }

            effect.End();

            m_SpriteBatch.End();
        }

        /// <summary>
        /// Sets the blur effect's weights and offsets for one direction. (fDx, fDy) is one texel
        /// step in that direction; taps sit at whole steps on either side of the centre.
        /// </summary>
        private void SetBlurEffectParameters(float fDx, float fDy)
        {
            float[] afWeights = new float[m_iBlurSampleCount];
            Vector2[] av2fOffsets = new Vector2[m_iBlurSampleCount];
            float fTotal;

            // The centre tap.
            afWeights[0] = ComputeGaussian(0.0f);
            av2fOffsets[0] = Vector2.Zero;
            fTotal = afWeights[0];

            // Pairs of taps, one on each side, at 1, 2, 3... steps.
            for (int i = 0; i < m_iBlurSampleCount / 2; i++)
            {
                float fStep = (float)(i + 1);
                float fWeight = ComputeGaussian(fStep);

                afWeights[i * 2 + 1] = fWeight;
                afWeights[i * 2 + 2] = fWeight;
                av2fOffsets[i * 2 + 1] = new Vector2(fDx * fStep, fDy * fStep);
                av2fOffsets[i * 2 + 2] = new Vector2(-fDx * fStep, -fDy * fStep);

                fTotal += fWeight * 2.0f;
            }

            // Normalise, so the blur neither brightens nor darkens the image.
            for (int i = 0; i < m_iBlurSampleCount; i++)
                afWeights[i] /= fTotal;

            m_EffectBlur.Parameters["SampleWeights"].SetValue(afWeights);
            m_EffectBlur.Parameters["SampleOffsets"].SetValue(av2fOffsets);
        }

        /// <summary>
        /// Gaussian weight of the tap n steps from the centre, with theta = BlurAmount.
        /// </summary>
        private float ComputeGaussian(float fN)
        {
            float fTheta = m_Settings.BlurAmount;

            return (float)((1.0 / Math.Sqrt(2.0 * Math.PI * fTheta)) *
                           Math.Exp(-(fN * fN) / (2.0 * fTheta * fTheta)));
        }

        #endregion
    }
}
