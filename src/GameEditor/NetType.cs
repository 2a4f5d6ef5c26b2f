/*
 * Declares two network states: Offline is the zero default, and Online is one.
 */
namespace GameEditor
{
    public enum NetType
    {
        Offline = 0,
        Online = 1,
    }
}
