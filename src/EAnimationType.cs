/*
 * Names the animations by number, from FlyHandsBack at 0 up to WavingLoop at 6.
 */
namespace TalbeNor
{
    public enum EAnimationType
    {
        FlyHandsBack = 0,
        FlyHandsUp,
        TurnRight,
        TurnLeft,
        TurnUpDown,
        Waving,
        WavingLoop,

    }
}
