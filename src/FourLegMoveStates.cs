/*
 * Four movement phases numbered 0 to 3 in order, with Stop as 0, the zeroed value.
 */
namespace Alvimex
{
    public enum FourLegMoveStates
    {
        Stop,
        Moving,
        DirChanging,
        WantToStop
    }
}
