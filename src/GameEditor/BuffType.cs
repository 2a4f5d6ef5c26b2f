/*
 * Declares six buff kinds as an enum with explicit values 0 to 5.
 */
namespace GameEditor
{
    public enum BuffType
    {
        GainChild = 0,
        LossChild = 1,
        LossAllChild = 2,
        GainParent = 3,
        LossParent = 4,
        Once = 5,
    }
}
