/*
 * Three members numbered 0 to 2 in declaration order, with B as 0, the zeroed value.
 */
namespace Alvimex
{
    public enum Weights
    {
        B,
        Eb,
        Rg
    }
}
