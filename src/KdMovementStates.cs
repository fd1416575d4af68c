/*
 * Five movement states numbered 0 to 4, with Null as 0, so a zeroed value reads as Null.
 */
namespace Alvimex
{
    public enum KdMovementStates
    {
        Null,
        Idle,
        Falling,
        Walking,
        Dashing
    }
}
