/*
 * Lists three aim choices numbered 0 to 2 in order, so a zeroed value reads as PlayerForward.
 */
namespace Alvimex
{
    public enum EnterAimType
    {
        PlayerForward,
        Near,
        NearNoObstacle
    }
}
