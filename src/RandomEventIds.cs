/*
 * Random event ids are bit flags, so a set of events fits in one int.
 */
namespace Alvimex
{
    [System.Flags]
    public enum RandomEventIds
    {
        /// <summary>
        /// None is 0, the empty set.
        /// </summary>
        None = 0,
        /// <summary>
        /// Each id takes one of bits 0 to 14; HpRecovery plus SaleShop gives 1 | 128 = 129, and all
        /// fifteen ids together give 32767.
        /// </summary>
        HpRecovery = 1 << 0,
        InstantHpShop = 1 << 1,
        HpToMoneyShop = 1 << 2,
        BossDmgOrNormalDmg = 1 << 3,
        EnemyIncBonus = 1 << 4,
        MoneySkillGet = 1 << 5,
        AttackPerMoney = 1 << 6,
        SaleShop = 1 << 7,
        GunRevive = 1 << 8,
        LuckOrHp = 1 << 9,
        BetAllMoney = 1 << 10,
        GunUpgrade = 1 << 11,
        HeartGunGet = 1 << 12,
        SkillSelectByMoney = 1 << 13,
        Trial = 1 << 14,
    }
}
