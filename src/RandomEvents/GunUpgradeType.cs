/*
 * Two upgrade kinds, BulletUp as 0 and PowerUp as 1, so a zeroed value reads as BulletUp.
 */
namespace Alvimex.RandomEvents
{
    public enum GunUpgradeType
    {
        BulletUp,
        PowerUp,
    }
}
