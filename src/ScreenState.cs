/*
 * Screen states: ScreenManager gives input only to TransitionOn or Active screens and skips
 * drawing Hidden ones.
 */
namespace TalbeNor
{
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}
