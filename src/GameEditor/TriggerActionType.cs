/*
 * Trigger action kinds numbered 0 to 7, with Empty at zero as the default value.
 */
namespace GameEditor
{
    public enum TriggerActionType
    {
        Empty = 0,
        Log = 1,
        ModelCreate = 2,
        ModelDestroy = 3,
        MoveRay = 4,
        MoveLine = 5,
        MoveCurve = 6,
        Test = 7,
    }
}
