/*
 * Three target event kinds numbered 0 to 2, with Dead as 0, the zeroed value.
 */
namespace Alvimex
{
    public enum TargetEventTypes
    {
        Dead,
        MissileDead,
        ObjectDestroyEnd,
    }
}
