/*
 * Enemy projectile that flies straight along its launch heading for straightTime, then pulses its
 * speed by sampling an animation curve with PingPong. Shot records the heading and resets both
 * timers.
 */
using UnityEngine;

namespace Alvimex
{
    public class TidalBullet : EnemyProjectile
    {
        [SerializeField]
        private AnimationCurve curve;
        [SerializeField]
        private float waveTimeScale;
        [SerializeField]
        private float straightTime;

        private Vector3 initialForward;
        private float waveTime = 0;
        private float straightTmpTime = 0f;

        public override void Shot(Vector3 rayOffset)
        {
            base.Shot(rayOffset);
            initialForward = transform.forward;
            waveTime = 0;
            straightTmpTime = 0f;
        }

        protected override void Update()
        {
            base.Update();

            straightTmpTime += Time.deltaTime;

            if (straightTmpTime < straightTime)
            {
                Velocity = initialForward * bulletSpeed;
            }
            else
            {
                waveTime += Time.deltaTime * waveTimeScale;
                // PingPong folds waveTime into 0→1→0. For example, waveTime 1.5 samples the curve
                // at 0.5. Resetting forward keeps the bullet facing its launch heading.
                Velocity = initialForward * bulletSpeed * curve.Evaluate(Mathf.PingPong(waveTime, 1f));
                transform.forward = initialForward;
            }
        }
    }
}
