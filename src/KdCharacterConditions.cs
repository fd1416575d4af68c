/*
 * Three character conditions numbered 0 to 2, with Normal as 0, the zeroed value.
 */
namespace Alvimex
{
    public enum KdCharacterConditions
    {
        Normal,
        Dead,
        Stunned
    }
}
