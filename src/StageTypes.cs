/*
 * None is 0 and Home is 1, while the later stage kinds take multiples of 1000 from 1000 to 5000.
 */
namespace Alvimex
{
    public enum StageTypes
    {
        None,
        Home,

        Dungeon         = 1000,
        VrBoss          = 2000,
        MidPoint        = 3000,
        LastBossRoad    = 4000,

        FinalCut        = 5000,
    }
}
