/*
 * Declares two modes: VR is zero and so the default, and AR is one.
 */
namespace GameEditor
{
    public enum ModeType
    {
        VR = 0,
        AR = 1,
    }
}
