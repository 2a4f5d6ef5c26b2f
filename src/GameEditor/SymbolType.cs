/*
 * Six operator symbols numbered 0 to 5: four arithmetic, then Equal and UnEqual.
 */
namespace GameEditor
{
    public enum SymbolType
    {
        Add = 0,
        Subtract = 1,
        Multiply = 2,
        Divide = 3,
        Equal = 4,
        UnEqual = 5,
    }
}
