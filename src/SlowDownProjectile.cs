/*
 * An enemy projectile that slows from bulletSpeed toward 1 over velocityZeroDuration, can hit only
 * until rayDisableTime, and fades its sprite out before despawning. The fade starts at
 * fadeOutStartTime and lasts until velocityZeroDuration, so the bullet vanishes as it stops.
 */
using UnityEngine;
using DG.Tweening;

namespace Alvimex
{
    public class SlowDownProjectile : EnemyProjectile
    {
        [SerializeField]
        private float fadeOutStartTime;
        [SerializeField]
        private float rayDisableTime;

        [SerializeField]
        private float velocityZeroDuration;

        [SerializeField]
        private SpriteRenderer sr;

        private float endTmpTime;
        private float fadeOutDuration;

        protected override void Awake()
        {
            base.Awake();
            // Example: velocityZeroDuration 2 and fadeOutStartTime 1.5 give a 0.5-second fade.
            fadeOutDuration = velocityZeroDuration - fadeOutStartTime;
        }

        public override void Shot(Vector3 rayOffset)
        {
            // Restores full opacity so a reused instance starts visible after an earlier fade.
            sr.color = Color.white;

            endTmpTime = 0.0f;

            base.Shot(rayOffset);
        }

        protected override void Update()
        {
            base.Update();

            if(existTime >= fadeOutStartTime)
            {
                endTmpTime += Time.deltaTime;
                Color srColor = sr.color;
                // Alpha drops from 1 to 0.7 on the first fade frame, then falls linearly to 0.
                srColor.a = Mathf.Lerp(0.7f, 0.0f, endTmpTime / fadeOutDuration);
                sr.color = srColor;

                if (endTmpTime >= fadeOutDuration)
                {
                    Despawn();
                }
            }
            
            rayEnabled = existTime < rayDisableTime;

            // The eased value is a speed along the current facing, recomputed every frame.
            Velocity = transform.forward * Easings.Ease(bulletSpeed, 1f, existTime / velocityZeroDuration, Ease.OutQuad);
        }
    }
}
