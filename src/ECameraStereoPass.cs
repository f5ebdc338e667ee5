/*
 * Eye passes for stereo drawing; NONE (-1) is passed when the combined quad is drawn.
 */
namespace TalbeNor
{
    public enum ECameraStereoPass
    {
        STEREO_PASS_NONE = -1,
        STEREO_PASS_LEFT = 0,
        STEREO_PASS_RIGHT,
        STEREO_PASS_MAX
    }
}
