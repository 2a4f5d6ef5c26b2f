/*
 * Declares one condition kind, Hp, which is zero and so the default.
 */
namespace GameEditor
{
    public enum IfType
    {
        Hp = 0,
    }
}
