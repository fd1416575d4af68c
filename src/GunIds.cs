/*
 * Gun ids carry explicit values grouped by hundreds, so integer division by 100 gives the block
 * number, for example 302 / 100 = 3; None is 0.
 */
namespace Alvimex
{
    public enum GunIds
    {
        /// <summary>
        /// Block 0 holds None and ids 1 to 4.
        /// </summary>
        None = 0,
        Handgun = 1,
        CustomHandgun = 2,
        BurstGun = 3,
        Magnum = 4,

        /// <summary>
        /// Block 1 runs from 100 to 103.
        /// </summary>
        SubMachinegun = 100,
        AssaultRifle = 101,
        BattleRifle = 102,
        Vulcan = 103,

        /// <summary>
        /// Block 2 runs from 200 to 204.
        /// </summary>
        Shotgun = 200,
        HighShotgun = 201,
        SpeedShotgun = 202,
        FullAutoShotgun = 203,
        LaserShotgun = 204,

        /// <summary>
        /// Block 3 runs from 300 to 303.
        /// </summary>
        SniperRifle = 300,
        HighSniper = 301,
        RailGun = 302,
        AntiMaterialRifle = 303,

        /// <summary>
        /// Block 4 is the largest, running without gaps from 400 to 416.
        /// </summary>
        PileBunker = 400,
        GrenadeLauncher = 401,
        RocketLauncher = 402,
        FlameThrower = 403,
        FireBall = 404,
        ArrowGun = 405,
        PulseGun = 406,
        SonicBoom = 407,
        ThunderGun = 408,
        DrillGun = 409,
        FlakGun = 410,
        MineGun = 411,
        BlastGun = 412,
        ShockWave = 413,
        PlasmaGun = 414,
        GhostGun = 415,
        GumGun = 416,

        /// <summary>
        /// Block 5 holds only 500 and 501.
        /// </summary>
        PinchGun = 500,
        FullHpGun = 501,
    }
}
