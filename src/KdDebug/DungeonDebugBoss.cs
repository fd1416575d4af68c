/*
 * Seven debug boss choices numbered 0 to 6 in order, with Kani as 0.
 */
namespace Alvimex.KdDebug
{
    public enum DungeonDebugBoss
    {
        Kani,
        FourLeg,
        Animal,
        Roboko,
        Car,
        Last,
        Shopchan,
    }
}
