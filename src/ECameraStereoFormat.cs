namespace TalbeNor
{
    /// <summary>
    /// SetNextStereoFormat cycles up to STEREO_MAX_FORMATS, so that member must stay last. New
    /// formats need cases in both Draw switches.
    /// </summary>
    public enum ECameraStereoFormat
    {
        STEREO_ANAGLYPH,			// Red-cyan anaglyph glasses
        STEREO_LEFT_RIGHT,			// Left and right images side by side
        STEREO_UP_DOWN,				// Top and bottom images
        STEREO_HINTERLACED,			// Interlaced fields, alternate horizontal lines
        STEREO_VINTERLACED,			// Interlaced fields, alternate vertical lines
        STEREO_CHECKERBOARD,		// Checkerboard, alternate pixels
        STEREO_MAX_FORMATS
    }
}
