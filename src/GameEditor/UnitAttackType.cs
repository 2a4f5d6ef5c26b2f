/*
 * Three attack kinds numbered 0 to 2, with Active at zero as the default.
 */
namespace GameEditor
{
    public enum UnitAttackType
    {
        Active = 0,
        Passive = 1,
        Not = 2,
    }
}
