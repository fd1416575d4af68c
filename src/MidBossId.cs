/*
 * Four mid-boss ids numbered 0 to 3 in order, with Idol as 0.
 */
namespace Alvimex
{
    public enum MidBossId
    {
        Idol,
        Magician,
        Jump,
        Summoner,
    }
}
