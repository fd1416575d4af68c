/*
 * Bonus kinds run from 1 to 10 with no member at 0, so a zeroed value matches no named bonus.
 */
namespace Alvimex
{
    public enum ExpBonusTypes
    {
        InstantHp = 1,
        Handgun = 2,
        Knife = 3,
        Money = 4,
        BossTreasurePlus = 5,
        Shop = 6,
        MaxHp = 7,
        Ammo = 8,
        Revive = 9,
        Damage = 10
    }
}
