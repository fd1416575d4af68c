/*
 * Fires shotNum vertical missiles in sequence, each launched from shotPoint with a circular region
 * marker spawned at the trigger's position. It waits coolTimeWait between launches and notifies
 * attackReaction for each shot and once at the end.
 */
using PathologicalGames;
using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace Alvimex {
    public class EnemyVerticalMissileTrigger : EnemyGunTrigger {
        public int shotNum;
        public Transform regionPrefab;
        public float maxDistanceFromPlayer;

        protected override IEnumerator Shot() {
            if (startDelayWait != null) yield return startDelayWait;

            for (int i = 0; i < shotNum; ++i) {
                PlayMuzzleFlash();
                PlayLightEffect();
                // ShotForward is set to straight up on every pass, just before SpawnBullet.
                ShotForward = Vector3.up;
                var bullet = SpawnBullet().GetComponent<VerticalMissile>();
                // 位置と距離
                bullet.transform.position = shotPoint.position;
                bullet.MaxDistanceFromPlayer = maxDistanceFromPlayer;
                // 円型
                var region = Pool.Effects.Spawn(regionPrefab, transform.position, Quaternion.identity);
                bullet.CircleRegion = region;
                bullet.Shot();

                if (attackReaction != null) attackReaction.OnAttack(this);
                if (coolTimeWait != null) yield return coolTimeWait;
            }
            if (endDelayWait != null) yield return endDelayWait;
            if (attackReaction != null) attackReaction.OnAttackEnd(this);
        }
    }
}
