/*
 * Fires a single aimed shot, telegraphed by a laser pointer. Shot shows the pointer in red and
 * waits duration seconds. Blink then alternates red and yellow for blinkDuration before the
 * pointer hides and one bullet fires. While isLaserPointerOn is set, Update redraws the pointer
 * each frame through SetLinePos, which recomputes the aim and clips the line. CancelShooting
 * clears the flag and hides the pointer.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class EnemySniperRifleTrigger : EnemyGunTrigger
    {
        //1射の弾数
        public int num;

        //ポインターが表示されるまでの時間
        public float duration;

        //点滅する時間、点滅速度
        public float blinkDuration;
        public float blinkSwitchDuration;

        public LaserPointer laserPointer;

        WaitForSeconds laserPointWait;

        bool isLaserPointerOn;

        protected override void Update()
        {
            base.Update();
            if (isLaserPointerOn) SetLinePos();
        }

        public override void CreateWait()
        {
            base.CreateWait();
            laserPointWait = new WaitForSeconds(duration);
        }

        protected override IEnumerator Shot()
        {
            laserPointer.gameObject.SetActive(true);
            laserPointer.SetRed();
            // Turns on per-frame redrawing in Update.
            isLaserPointerOn = true;
            yield return laserPointWait;
            yield return Blink();

            if (chargeParticle != null) chargeParticle.gameObject.SetActive(false);
            isLaserPointerOn = false;

            laserPointer.gameObject.SetActive(false);
            PlayMuzzleFlash();
            PlayLightEffect();
            var bullet = SpawnBullet();

            var p = bullet.GetComponent<EnemyProjectile>();
            p.bulletSpeed = bulletSpeed;
            p.Shot(GetRayOffset());

            if (attackReaction != null) attackReaction.OnAttack(this);

            if (endDelayWait != null) yield return endDelayWait;
            if (attackReaction != null) attackReaction.OnAttackEnd(this);
        }

        void SetLinePos()
        {
            CalcShotVector();
            RaycastHit hit_1;
            var offset = GetRayOffset();
            // Casts a sphere of radius 0.2 from the ray offset to the muzzle; if an obstacle lies
            // between them, the pointer collapses to a zero-length line.
            if (Physics.SphereCast(offset, 0.2f, (ShotPosition - offset).normalized, out hit_1,
                Vector3.Distance(ShotPosition, offset), LayerMasks.obstableMask))
            {
                laserPointer.SetPos(ShotPosition, ShotPosition);
                return;
            }

            if (Physics.Raycast(ShotPosition, ShotForward, out hit_1, 100.0f, LayerMasks.enemyRayMask))
            {
                // A negative dot product means the hit lies between the offset origin and the
                // muzzle, so the line collapses here too.
                if (Vector3.Dot(hit_1.point - offset, hit_1.point - ShotPosition) < 0)
                {
                    laserPointer.SetPos(ShotPosition, ShotPosition);
                    return;
                }

                laserPointer.SetPos(ShotPosition, hit_1.point);
                return;
            }

            // With no hit within 100 units, the full 100-unit line is drawn.
            laserPointer.SetPos(ShotPosition, ShotPosition + ShotForward * 100);
        }

        IEnumerator Blink()
        {
            var tmpTime = 0.0f;
            var switchTime = 0.0f;
            var isNormal = true;

            // Time counts scaled deltaTime: with blinkDuration 1 and blinkSwitchDuration 0.25, the
            // colour switches about four times, and the final colour depends on frame timing.
            while (tmpTime <= blinkDuration)
            {
                tmpTime += Time.deltaTime;
                switchTime += Time.deltaTime;
                if (switchTime >= blinkSwitchDuration)
                {
                    isNormal = !isNormal;
                    switchTime = 0;
                    if (isNormal)
                    {
                        laserPointer.SetRed();
                    }
                    else
                    {
                        laserPointer.SetYellow();
                    }
                }

                // After each frame the loop also waits while TimeManager reports a zero time
                // scale, so a pause does not advance the blink.
                yield return null;
                while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0()) yield return null;
            }
        }

        public override float GetSpeed()
        {
            return bulletSpeed;
        }

        public override void CancelShooting()
        {
            base.CancelShooting();
            isLaserPointerOn = false;
            laserPointer.gameObject.SetActive(false);
        }
    }
}
