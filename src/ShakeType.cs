/*
 * Five shake strengths numbered 0 to 4 in rising order, with None as 0.
 */
namespace Alvimex
{
    public enum ShakeType
    {
        None,
        VeryLow,
        Low,
        Middle,
        High
    }
}
