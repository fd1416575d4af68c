/*
 * Ten attack kinds numbered 0 to 9 in order; the blank lines do not affect numbering, and None is
 * 0.
 */
namespace Alvimex
{
    public enum RobokoAttackTypes
    {
        None,
        Handgun,
        Shotgun,
        Missile,

        SniperRifle,
        AssaultRifle,

        Shield,
        Knife,
        Spear,

        FlameThrower,
    }
}
