/*
 * Skill ids carry explicit values grouped into blocks of thousands and five hundreds, with None at
 * 0 and gaps left between blocks.
 */
namespace Alvimex
{
    public enum SkillIds
    {
        None            = 0,

        /// <summary>
        /// The first block runs without gaps from 1 to 6.
        /// </summary>
        HpFullRecovery  = 1,
        MaxHpUp         = 2,
        HpRecoveryBeforeBoss = 3,
        HpRecoveryPlus  = 4,
        InstantHp       = 5,
        Revive          = 6,

        /// <summary>
        /// Dash skills take 1000 and 1001, and the block holding 1200 sits apart from them.
        /// </summary>
        DashCountPlus   = 1000,
        DashHoming      = 1001,

        WalkSpeedUp     = 1200,

        /// <summary>
        /// The 1500 block holds two entries, and the shop-related pair starts at 2000.
        /// </summary>
        Bitkun          = 1500,
        ShieldKun       = 1501,

        ShopDiscount    = 2000,
        BonusGenerator  = 2001,

        /// <summary>
        /// Both members of the 2500 block have explicit values.
        /// </summary>
        Critical        = 2500,
        MultiEffect     = 2501,

        // Effect Table
        DamageCounter   = 3002,
        /// <summary>
        /// This id sits alone at 3500, away from DamageCounter at 3002 under the same heading.
        /// </summary>
        EnemyKillExplode    = 3500,

        // Gun Skills
        GunShotSpeedUp              = 4000,
        /// <summary>
        /// Gun skills run without gaps from 4000 to 4006, while MaxAmmoUp stands apart at 4501.
        /// </summary>
        GunReflect                  = 4001,
        GunPowerUp                  = 4002,
        GunPenetrate                = 4003,
        PowerUpUntilDamaged         = 4004,
        GunCustomize                = 4005,
        GunVelocityUp               = 4006,
        MaxAmmoUp                   = 4501,

        /// <summary>
        /// Melee skills run without gaps from 5000 to 5005, and the money pair follows at 5500.
        /// </summary>
        MeleePowerUp    = 5000,
        MeleeSpeedUp    = 5001,
        MeleeFirstAttack = 5002,
        MeleeSequence   = 5003,
        MeleeDashSlash  = 5004,
        Ribbon          = 5005,

        MeleeMoney      = 5500,
        BossMoney       = 5501,

        /// <summary>
        /// Damage-up ids take 6000 and 6001, and LuckyUp, at 6500, has the highest value.
        /// </summary>
        NormalEnemyDamageUp     = 6000,
        BossDamageUp            = 6001,

        LuckyUp         = 6500,
    }
}
