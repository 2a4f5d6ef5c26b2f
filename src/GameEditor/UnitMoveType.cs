/*
 * Three move kinds numbered 0 to 2, with Surface at zero as the default.
 */
namespace GameEditor
{
    public enum UnitMoveType
    {
        Surface = 0,
        Line = 1,
        Point = 2,
    }
}
