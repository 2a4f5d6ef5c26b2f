/*
 * Four unit condition kinds numbered 0 to 3, with KillId as the default.
 */
namespace GameEditor
{
    public enum UnitConditionType
    {
        KillId = 0,
        KillCount = 1,
        KillIdAndCount = 2,
        MoveToEnd = 3,
    }
}
