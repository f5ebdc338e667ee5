#region Using Statements
using System;
#endregion

namespace TalbeNor
{
    /// <summary>
    /// The values BloomComponent reads: which parts of the frame glow, how wide they blur, and
    /// how the glow and the original frame are mixed.
    /// </summary>
    public class BloomSettings
    {
        #region Fields

        private readonly string m_sName;                    // Preset name
        private readonly float m_fBloomThreshold;           // Brightness (0 to 1) a pixel needs to glow
        private readonly float m_fBlurAmount;               // Gaussian deviation of the blur, in pixels
        private readonly float m_fBloomIntensity;           // Strength of the glow in the combined frame
        private readonly float m_fBaseIntensity;            // Strength of the original frame
        private readonly float m_fBloomSaturation;          // Colour saturation of the glow
        private readonly float m_fBaseSaturation;           // Colour saturation of the original frame

        // Accessors
        public string Name { get { return m_sName; } }
        public float BloomThreshold { get { return m_fBloomThreshold; } }
        public float BlurAmount { get { return m_fBlurAmount; } }
        public float BloomIntensity { get { return m_fBloomIntensity; } }
        public float BaseIntensity { get { return m_fBaseIntensity; } }
        public float BloomSaturation { get { return m_fBloomSaturation; } }
        public float BaseSaturation { get { return m_fBaseSaturation; } }

        #endregion

        public BloomSettings(string sName, float fBloomThreshold, float fBlurAmount,
                             float fBloomIntensity, float fBaseIntensity,
                             float fBloomSaturation, float fBaseSaturation)
        {
            m_sName = sName;
            m_fBloomThreshold = fBloomThreshold;
            m_fBlurAmount = fBlurAmount;
            m_fBloomIntensity = fBloomIntensity;
            m_fBaseIntensity = fBaseIntensity;
            m_fBloomSaturation = fBloomSaturation;
            m_fBaseSaturation = fBaseSaturation;
        }

        /// <summary>
        /// Ready-made settings. The splash screen turns bloom on with [6], a light glow that
        /// stays on behind the menus and the game.
        /// </summary>
        public static BloomSettings[] PresetSettings =
        {
            //                Name          Threshold  Blur  Bloom  Base  BloomSat  BaseSat
            new BloomSettings("Default",    0.30f,     4.0f, 1.20f, 1.00f, 1.00f,   1.00f),
            new BloomSettings("Gentle",     0.50f,     3.0f, 0.80f, 1.00f, 1.00f,   1.00f),
            new BloomSettings("Strong",     0.15f,     5.0f, 1.80f, 0.90f, 1.20f,   1.00f),
            new BloomSettings("Dreamy",     0.10f,     8.0f, 1.50f, 0.70f, 0.80f,   0.90f),
            new BloomSettings("Muted",      0.35f,     3.0f, 1.00f, 1.00f, 0.30f,   0.60f),
            new BloomSettings("Vivid",      0.40f,     2.0f, 1.30f, 1.00f, 1.80f,   1.20f),
            new BloomSettings("Sunlit Sky", 0.45f,     3.0f, 0.90f, 1.00f, 1.10f,   1.00f),
        };
    }
}
