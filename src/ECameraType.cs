namespace TalbeNor
{
    public enum ECameraType
    {
        /// <summary>
        /// INVALID is -1, so real types start at 0 and CAMERA_TYPE_MAX (2) counts them.
        /// </summary>
        CAMERA_TYPE_INVALID = -1,
        CAMERA_TYPE_WAYPOINT,		// From one fixed position to another fixed position.  Constant trucking, panning, and rolling.
        CAMERA_TYPE_CHASE,			// A camera that constantly tries to move behind an object. E.g. a chase camera.
        CAMERA_TYPE_MAX
    }
}
