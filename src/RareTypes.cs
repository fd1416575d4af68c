/*
 * Four rarity values numbered 0 to 3 in declaration order, so Low is 2 and lies between Normal at
 * 1 and High at 3.
 */
namespace Alvimex
{
    public enum RareTypes
    {
        None,
        Normal,
        Low,
        High
    }
}
