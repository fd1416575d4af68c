/*
 * Two colours, Blue as 0 and Red as 1, so a zeroed value reads as Blue.
 */
namespace Alvimex
{
    public enum RobokoColors
    {
        Blue,
        Red
    }
}
