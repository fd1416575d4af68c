/*
 * Fires bullets whose random spread grows the longer the trigger is held. Shot marks shooting and
 * OnShotExit clears it. Update ramps tmpTime up while shooting and down faster otherwise, and each
 * shot's spread angle scales with tmpTime.
 */
using UnityEngine;

namespace Alvimex
{
    public class BattleRifleTrigger : GunTrigger
    {
        [SerializeField] private Transform gunBulletPrefab;
        [SerializeField] private float randomAngle;
        [SerializeField] private float toMaxRandomTime;
        [SerializeField] private float resetSpeedMulti = 2f;
        
        private bool isShooting;
        private float tmpTime;
        private float disableTime;

        private void Update()
        {
            // Held fire adds real time, and released fire drains resetSpeedMulti times faster: 1 s
            // of drain at multiplier 2 removes 2 s. The result is clamped to 0..toMaxRandomTime.
            tmpTime = Mathf.Clamp(tmpTime + (isShooting ? Time.deltaTime : -Time.deltaTime * resetSpeedMulti), 0f, toMaxRandomTime);
        }

        public override void Shot()
        {
            isShooting = true;
            PlayerGunBullet bullet = Pool.PlayerAttacks.Spawn(gunBulletPrefab, transform.position, transform.rotation).GetComponent<PlayerGunBullet>();
            SetPlayerBullet(bullet);

            // With tmpTime at half of toMaxRandomTime, the bullet turns by up to ±half of
            // randomAngle about the vertical axis.
            float angle = Mathf.Lerp(0f, randomAngle, tmpTime / toMaxRandomTime);
            bullet.transform.Rotate(Vector3.up, Random.Range(-angle, angle));
            bullet.Shot(RayOffset);
        }

        public override void OnShotExit()
        {
            base.OnShotExit();
            isShooting = false;
        }

        private void OnDisable()
        {
            disableTime = Time.time;
        }

        private void OnEnable()
        {
            // Time spent disabled drains the spread at the plain rate with no multiplier, because
            // Update does not run while the object is disabled.
            tmpTime = Mathf.Clamp(tmpTime - (Time.time - disableTime), 0f, toMaxRandomTime);
        }
    }
}
