/*
 * Trigger event kinds numbered 0 to 3, with Empty at zero as the default.
 */
namespace GameEditor
{
    public enum TriggerEventType
    {
        Empty = 0,
        Log = 1,
        Bullet = 2,
        Test = 3,
    }
}
