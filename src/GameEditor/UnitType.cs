/*
 * Four unit kinds numbered 0 to 3, with Player at zero as the default.
 */
namespace GameEditor
{
    public enum UnitType
    {
        Player = 0,
        Monster = 1,
        Item = 2,
        Point = 3,
    }
}
