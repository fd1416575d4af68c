/*
 * Twelve player event kinds with implicit values from Damaged at 0 to SpawnGimmick at 11, so
 * inserting a member shifts every value after it.
 */
namespace Alvimex
{
    public enum PlayerEventTypes
    {
        Damaged,
        InstantHpDamaged,
        MeleeSequenceReset,
        Dead,
        ChangeGun,
        UpgradeGun,
        Init,
        Lightning,
        Dash,
        BarrierBreak,
        ShieldBreak,
        SpawnGimmick
    }
}
