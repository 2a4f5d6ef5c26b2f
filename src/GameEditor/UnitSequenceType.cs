/*
 * Four sequence kinds numbered 0 to 3: Once and Loop, then their Force counterparts.
 */
namespace GameEditor
{
    public enum UnitSequenceType
    {
        Once = 0,
        Loop = 1,
        ForceOnce = 2,
        ForceLoop = 3,
    }
}
