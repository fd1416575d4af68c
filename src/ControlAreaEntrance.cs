/*
 * Specializes an entrance for the control area. ControlAreaController.Init marks one entrance as
 * the boss entrance and gives the others a battle room index. Passing through either kind calls
 * back into the controller instead of the default room move.
 */
using UnityEngine;

namespace Alvimex
{
    public class ControlAreaEntrance : Entrance {
        [SerializeField]
        private GameObject[] entranceCols;

        public bool IsBossEntrance { get; set; }

        public int BattleRoomIndex { get; set; }

        public void EnableEnrtanceCols() {
            foreach (var col in entranceCols) {
                col.SetActive(true);
            }
        }

        protected override bool IsNeighborEntered() {
            if (IsBossEntrance) {
                return SingletonMonoBehaviour<ControlAreaController>.Inst.IsBossRoomCleared();
            }

            return base.IsNeighborEntered();
        }

        /// <summary>
        /// Only the boss entrance runs Entrance's pre-boss sequence, whatever the neighbor data
        /// says.
        /// </summary>
        protected override bool NeedNextBossProcess() {
            return IsBossEntrance;
        }

        protected override void MoveToNextRoom(int dir) {
            if (IsBossEntrance) {
                SingletonMonoBehaviour<ControlAreaController>.Inst.EnterBossRoom();
            }
            else {
                SingletonMonoBehaviour<ControlAreaController>.Inst.EnterRoom(BattleRoomIndex);
            }
        }
    }
}
