/*
 * An entrance that fades the screen out over fadeOut seconds before the boss-room move, and moves
 * rooms by passing its direction to PlayingManager.Move.
 */
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// 中間ボスの部屋から最終ボスの部屋への特別処理を含めた入口
    /// </summary>
    public class LastBossRoadEntrance : Entrance
    {
        [SerializeField]
        private float fadeOut;

        protected override void OnBeforeBossRoomMove()
        {
            SingletonMonoBehaviour<ScreenEffect>.Inst.FadeOut(fadeOut);
        }

        protected override void MoveToNextRoom(int dir)
        {
            SingletonMonoBehaviour<PlayingManager>.Inst.Move(dir);
        }
    }
}
