/*
 * Fires a fan of multiNum bullets across angle degrees, one per coolTimeWait, with each bullet
 * faster than the one before by addBulletSpeed.
 */
using PathologicalGames;
using System.Collections;
using UnityEngine;

namespace Alvimex {
    public class EnemyWhipGunTrigger : EnemyGunTrigger {
        public float addBulletSpeed;
        public int multiNum;
        public int angle;
        public int dir;

        protected override IEnumerator Shot() {
            if (startDelayWait != null) yield return startDelayWait;

            PlayMuzzleFlash();
            PlayLightEffect();
            // Example: angle 60, multiNum 4 and dir 1 start at 30 and step by -20, giving 30, 10,
            // -10 and -30. dir -1 sweeps the other way, and dir 0 sends every bullet along the
            // base direction.
            float currentAngle = dir *angle / 2f;
            // Integer division: angle 60 with multiNum 4 gives 20, but angle 50 gives 16, so the
            // fan falls short. A single bullet takes no step.
            int betweenAngle = multiNum == 1 ? 0 : angle / (multiNum - 1);
            for (int i = 0; i < multiNum; i++) {
                // The base shot vector is recalculated before every bullet, after any cooldown.
                CalcShotVector();
                var p = SpawnBullet().GetComponent<EnemyProjectile>();
                // Bullet i gets bulletSpeed + addBulletSpeed·i; for example, 10 and 2 give 10, 12,
                // 14 and 16.
                p.bulletSpeed = bulletSpeed + addBulletSpeed * i;
                p.transform.AddEulerAnglesY(currentAngle);
                p.Shot(GetRayOffset());
                currentAngle += -dir * betweenAngle;
                if (coolTimeWait != null) yield return coolTimeWait;
                if (attackReaction != null) attackReaction.OnAttack(this);
            }
            if (endDelayWait != null) yield return endDelayWait;
            if (attackReaction != null) attackReaction.OnAttackEnd(this);
        }
    }
}
