/*
 * Trigger condition kinds numbered 0 to 3, with Empty at zero as the default.
 */
namespace GameEditor
{
    public enum TriggerConditionType
    {
        Empty = 0,
        BoolenComparison = 1,
        IntegerComparison = 2,
        Test = 3,
    }
}
