/*
 * Lists five map camp arrangements numbered 0 to 4, with None as the default.
 */
namespace GameEditor
{
    public enum MapCampType
    {
        None = 0,
        Team = 1,
        All = 2,
        PVE = 3,
        Free = 4,
    }
}
