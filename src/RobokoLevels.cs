/*
 * None is declared last and holds 3, so a zeroed value reads as Normal, not None.
 */
namespace Alvimex
{
    public enum RobokoLevels
    { 
        Normal,
        Veteran,
        Elite,
        None
    }
}
