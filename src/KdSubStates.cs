/*
 * Two sub-states, Idle as 0 and Meleeing as 1, so a zeroed value reads as Idle.
 */
namespace Alvimex
{
    public enum KdSubStates
    {
        Idle,
        Meleeing,
    }
}
