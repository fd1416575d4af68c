/*
 * An enemy projectile that flies normally, then brakes after stopDuration, waits splitDelay once
 * nearly stopped and bursts into child bullets from the enemy pool. Braking subtracts a fixed
 * share of the initial velocity each frame, and it ends when speed falls near zero or stops
 * shrinking. X mode fires four diagonal children and Eight fires all eight compass directions,
 * each with splitedBulletSpeed.
 */
using UnityEngine;

namespace Alvimex
{
    public class SplitProjectile : EnemyProjectile
    {
        [SerializeField]
        private Transform bulletPrefab;

        [SerializeField]
        private float stopDuration;

        [SerializeField]
        private float drag;

        [SerializeField]
        private float splitDelay;

        [SerializeField]
        private AudioClip splitClip;

        [SerializeField]
        private float splitedBulletSpeed;

        public SpliteMode mode;

        private float tmpMagnitude;

        public override void Shot(Vector3 rayOffset)
        {
            // A huge start value ensures the first braking frame can't pass the "speed stopped
            // shrinking" test.
            tmpMagnitude = 100000000f;

            isDelaySplit = false;
            
            delayTmpTime = 0.0f;

            base.Shot(rayOffset);
        }

        private float delayTmpTime;
        private bool isDelaySplit;
        protected override void Update()
        {
            base.Update();

            if (isDelaySplit)
            {
                delayTmpTime += Time.deltaTime;
                // SpawnSplit keeps being called each frame past the delay; its isDespawnCalled
                // check prevents a second burst.
                if (delayTmpTime >= splitDelay)
                {
                    SpawnSplit();
                }
                return;
            }

            if (existTime > stopDuration)
            {
                // Example: drag 2 and an initial speed of 10 remove 20 units per second, so the
                // bullet stops after about half a second of braking.
                Velocity -= initialVelocity * drag * Time.deltaTime;

                float velMagnitude = Velocity.magnitude;
                // A rising magnitude means the velocity passed through zero and reversed, which
                // catches frames where the step skips over 0.001.
                if (velMagnitude < 0.001f || velMagnitude >= tmpMagnitude)
                {
                    isDelaySplit = true;
                    // A tiny fraction keeps the original direction while leaving the bullet almost
                    // still.
                    Velocity = initialVelocity*0.00001f;
                }
                tmpMagnitude = velMagnitude;
            }
        }

        public enum SpliteMode
        {
            X,
            Eight,
        }
        private void SpawnSplit()
        {
            if (isDespawnCalled)
            {
                return;
            }
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(splitClip, 1f, 1f);

            Vector3 dir = Vector3.forward;
            //ここで分裂弾を吐く
            for (int i = 0;i < 8; i++)
            {
                // Rotation is applied before use, so the directions are 45, 90, and so on up to
                // 360 degrees around world Y, independent of the bullet's facing.
                dir = Quaternion.Euler(0f, 45f, 0f)*dir;
                // X mode skips the odd steps (90, 180, 270, 360), leaving the four diagonals.
                if(i%2 == 1 && mode == SpliteMode.X)
                {
                    continue;
                }
                var splitBullet = Pool.EnemyAttacks.Spawn(bulletPrefab, transform.position, Quaternion.LookRotation(dir)).GetComponent<EnemyProjectile>();
                splitBullet.SetDespawnMinTime(1f);
                splitBullet.bulletSpeed = splitedBulletSpeed;
                splitBullet.Shot();
            }

            Despawn();
        }
    }
}
