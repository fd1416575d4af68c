/*
 * Aims each bullet of a multi-gun trigger horizontally at the player, optionally at a predicted
 * position.
 */
using UnityEngine;

namespace Alvimex {
    public class EnemyThrowKnifeTrigger : EnemyMultiGunTrigger {
        [SerializeField] private bool isPredict = false;

        // 追加する弾の向きを決める関数
        protected override void SetBulletHook(EnemyProjectile p, int index) {
            var player = SingletonMonoBehaviour<PlayingManager>.Inst.Player;
            Vector3 playerPos;
            // With isPredict set, the aim is led using the player's velocity and bulletSpeed
            // through Utils.GetLinePredictionPos.
            if (isPredict) {
                playerPos = Utils.GetLinePredictionPos(ShotPosition, player.center.position, player.GetVelocity(), bulletSpeed);
            } else {
                playerPos = player.center.position;
            }
            playerPos.y = ShotPosition.y; // 高さが一定のまま真横に飛ぶ様に
            p.transform.forward = (playerPos - ShotPosition).normalized;
        }
    }
}
