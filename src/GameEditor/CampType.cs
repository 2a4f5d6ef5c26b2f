/*
 * Enumerates camps: None is zero, the default, then three numbered camps.
 */
namespace GameEditor
{
    public enum CampType
    {
        None = 0,
        One = 1,
        Two = 2,
        Three = 3,
    }
}
