/*
 * Four refresh kinds numbered 0 to 3, with AutoTrigger at zero as the default.
 */
namespace GameEditor
{
    public enum UnitRefreshType
    {
        AutoTrigger = 0,
        RangeTrigger = 1,
        EventTrigger = 2,
        NotTrigger = 3,
    }
}
