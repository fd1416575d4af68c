/*
 * Three penetration choices numbered 0 to 2, with Platform as 0, the zeroed value.
 */
namespace Alvimex
{
    public enum HitPenetrateType
    {
        Platform,
        Cannot,
        Can,
    }
}
