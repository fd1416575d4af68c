/*
 * Declares enemy kinds as bit flags, so several kinds can be combined in one value.
 */
namespace Alvimex
{
    [System.Flags]
    public enum EnemyTypes
    {
        None = 0,
        /// <summary>
        /// Values start at bit 5, so GunRoboko is 32 and bits 0 to 4 are never set; GunRoboko
        /// combined with Shield gives 32 | 128 = 160.
        /// </summary>
        GunRoboko = 1 << 5,
        MeleeRoboko = 1 << 6,
        Shield = 1 << 7,
        FlameThrower = 1 << 8,
        CrossShooter = 1 << 9,
        DashSpreader = 1 << 10,
        Exploder = 1 << 11,
        FireRun = 1 << 12,
        Idol = 1 << 13,
        JumpChan = 1 << 14,
        LaserChan = 1 << 15,
        Magician = 1 << 16,
        MorningStar = 1 << 17,
        Summoner = 1 << 18,
        UpperShooter = 1 << 19,
        Volcano = 1 << 20,
        ShotGunner = 1 << 21
    }
}
