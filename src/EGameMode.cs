/*
 * Game modes: only EGM_SOLO (0) lies between the INVALID and MAX bounds.
 */
namespace TalbeNor
{
    public enum EGameMode
    {
        EGM_INVALID = -1,
        EGM_SOLO,
        EGM_MAX
    }
}
