/*
 * Item kinds, EITEM_TIME2 at 0 through EITEM_POINTS250 at 6; INVALID (-1) and MAX (7) bound them.
 */
namespace TalbeNor
{
    public enum EItemType
    {
        EITEM_INVALID = -1,
        EITEM_TIME2,
        EITEM_TIME5,
        EITEM_TIME10,
        EITEM_POINTS50,
        EITEM_POINTS75,
        EITEM_POINTS100,
        EITEM_POINTS250,
        EITEM_MAX
    };
}
