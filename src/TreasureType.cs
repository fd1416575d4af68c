/*
 * Values follow declaration order, not the digits in the names, so Hp5 is 3 and BossReward is 7.
 */
namespace Alvimex
{
    public enum TreasureType
    {
        Hp1,
        Hp2,
        Hp3,
        Hp5,
        Money,
        Skill,
        Gun,
        BossReward
    }
}
