/*
 * Declares six comparison kinds numbered 0 to 5, with Greater as the default.
 */
namespace GameEditor
{
    public enum IsType
    {
        Greater = 0,
        GreaterEqual = 1,
        Less = 2,
        LessEqual = 3,
        Equal = 4,
        UnEqual = 5,
    }
}
