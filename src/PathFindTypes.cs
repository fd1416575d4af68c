/*
 * Three path-finding modes numbered 0 to 2, with None as 0, the zeroed value.
 */
namespace Alvimex
{
    public enum PathFindTypes
    {
        None,
        CurrentPos,
        Prediction,
    }
}
