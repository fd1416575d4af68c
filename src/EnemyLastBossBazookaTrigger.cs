/*
 * Fires volleys that combine an evenly spaced fan, shots led toward the player's predicted
 * position and randomly jittered center shots. During the start delay shotPoint is swapped to
 * effectPoint, so LateUpdate keeps the charge particle there; the point saved in Awake is restored
 * before firing. Each of the shotNum rounds recomputes the aim, plays the flash at effectPoint,
 * fires the three patterns and waits coolTime. Every bullet gets a random speed between
 * bulletSpeedMin and bulletSpeed.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class EnemyLastBossBazookaTrigger : EnemyGunTrigger
    {
        //1射の弾数
        public float bulletSpeedMin;
        public int shotNum;

        //円状に当たる弾数
        public int arcNum;
        public int predictNum;
        public int centerNum;

        public int maxPredictAngle;

        public int multiAngle;

        public float centerShotSpeedMulti;
        public int centerShotRandomDegree;

        public Transform effectPoint;

        Transform shotPointTmp;

        protected override void Awake()
        {
            base.Awake();
            // Keeps the real muzzle so Shot can restore it after the swap.
            shotPointTmp = shotPoint;
        }

        protected override IEnumerator Shot()
        {
            // With the swap in place, CalcShotVector (called from LateUpdate for the charge
            // particle) aims from effectPoint while charging.
            shotPoint = effectPoint;
            if (startDelayWait != null) yield return startDelayWait;
            if (chargeParticle != null) chargeParticle.gameObject.SetActive(false);
            shotPoint = shotPointTmp;

            for (var i = 0; i < shotNum; i++)
            {
                CalcShotVector();
                PlayLightEffect();

                // Only the flash moves to effectPoint; bullets still spawn from the computed
                // ShotPosition.
                var tmp = ShotPosition;
                ShotPosition = effectPoint.position;
                PlayMuzzleFlash();
                ShotPosition = tmp;

                ArcShot();
                PredictShot();
                CenterShot();

                if (attackReaction != null) attackReaction.OnAttack(this);

                if (coolTimeWait != null) yield return coolTimeWait;
            }

            if (endDelayWait != null) yield return endDelayWait;
            if (attackReaction != null) attackReaction.OnAttackEnd(this);
        }

        void PredictShot()
        {
            var player = SingletonMonoBehaviour<PlayingManager>.Inst.Player;
            for (var i = 0; i < predictNum; i++)
            {
                var p = GetBullet();

                var targetPos = player.center.position;
                targetPos.y = ShotPosition.y;
                // The target is levelled to the shot height, and the lead uses this bullet's own
                // random speed.
                var dir = Utils.GetLinePredictionDir(ShotPosition, targetPos, player.GetVelocity(), p.bulletSpeed);
                // Limits the lead to maxPredictAngle degrees from the main aim, then flattens it
                // to the horizontal plane.
                dir = Utils.ClampAngle(dir, ShotForward, maxPredictAngle);
                dir.y = 0;
                p.transform.forward = dir;
                p.Shot(GetRayOffset());
            }
        }

        void CenterShot()
        {
            // The count comes from centerNum.
            for (var i = 0; i < centerNum; i++)
            {
                var p = GetBullet();

                // Integer Random.Range excludes the upper bound, so with centerShotRandomDegree 10
                // the offset runs from -10 to 9 degrees.
                var randomAngle = Random.Range(-centerShotRandomDegree, centerShotRandomDegree);
                p.transform.AddEulerAnglesY(randomAngle);

                // Scales the random speed already drawn in GetBullet.
                p.bulletSpeed *= centerShotSpeedMulti;

                p.Shot(GetRayOffset());
            }
        }

        void ArcShot()
        {
            // With multiAngle 60 and arcNum 4, the start is -30 and the step 20, giving -30, -10,
            // 10 and 30 degrees; with a single bullet div is 0, so it sits at -multiAngle/2.
            var startAngle = -multiAngle / 2.0f;

            var div = arcNum <= 1 ? 0 : (float)multiAngle / (float)(arcNum - 1);

            for (int i = 0; i < arcNum; i++)
            {
                var p = GetBullet();

                p.transform.AddEulerAnglesY(startAngle + div * i);
                p.Shot(GetRayOffset());
            }
        }

        EnemyProjectile GetBullet()
        {
            var bullet = SpawnBullet();
            var p = bullet.GetComponent<EnemyProjectile>();
            // Float Random.Range includes both ends.
            var stan = UnityEngine.Random.Range(bulletSpeedMin, bulletSpeed);
            p.bulletSpeed = stan;
            p.Shot(GetRayOffset());
            return p;
        }
    }
}
