/*
 * Five language members numbered 0 to 4 in order, with En as 0, the zeroed value.
 */
namespace Alvimex
{
    public enum Languages
    {
        En,
        Ja,
        Sc,
        Tc,
        Kr
    }
}
