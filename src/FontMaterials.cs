/*
 * Four material choices numbered 0 to 3 in order, with Default as 0, the zeroed value.
 */
namespace Alvimex
{
    public enum FontMaterials
    {
        Default,
        A,
        B,
        C
    }
}
