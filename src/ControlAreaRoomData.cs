/*
 * Holds per-battle-room state; the controller counts isCleared to gate boss access.
 */
namespace Alvimex
{
    public class ControlAreaRoomData {
        public int roomIndex;
        public MidBossId id;
        public ControlAreaRewardTypes rewardType;
        public bool isCleared;
        public int dir;
    }
}
