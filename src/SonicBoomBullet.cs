/*
 * Boomerang bullet that flies out flat along its horizontal facing. Its speed is shaped by curve
 * over a duration derived from range. It turns back once the curve gives exactly zero speed or it
 * hits something it cannot pass. On return it reverses, plays the curve backwards, clears its hit
 * record, multiplies damage and speed, and swaps to the brake effect. Targets with Enemy guard
 * level are passed through and NoPenetrate targets stop it.
 */
using UnityEngine;

namespace Alvimex
{
    public class SonicBoomBullet : PlayerGunBullet
    {
        [SerializeField] private float range;
        [SerializeField] private float returnDamageRate = 2f;
        [SerializeField] private float returnSpeedRate;
        [SerializeField] private AnimationCurve curve;

        private EffectDefine tmpDefine;
        private float duration;
        private float sonicBoomTime;
        private bool isBacked;
        private Vector3 initialForward;

        protected override void Awake()
        {
            base.Awake();
            // Caches the prefab's normal effect, because Return overwrites effectSet.normalEffect
            // and Shot restores it for the next use.
            tmpDefine = effectSet.normalEffect;
            outsideDespawnMinTime = 1.0f;
        }

        public override void Shot(Vector3 rayOffset)
        {
            // Drops the vertical part so the bullet travels flat, and keeps initialForward as the
            // reverse heading for the return.
            transform.forward = initialForward = new Vector3(transform.forward.x, 0, transform.forward.z);
            bulletSpeed = GunLoader.GetGun(GunIds.SonicBoom).speed;
            // Outbound time is range times the player's bullet velocity multiplier, clamped to
            // 1..1.5, divided by the gun's table speed. Range 10, multiplier 2 and speed 20 give
            // 10·1.5/20 = 0.75 s.
            duration = range * Mathf.Clamp(PlayingManager.Inst.Player.Gun.BulletVelocityMulti, 1.0f, 1.5f) / bulletSpeed;
            sonicBoomTime = 0f;
            isBacked = false;
            effectSet.normalEffect = tmpDefine;
            // Out-of-screen despawning is off for the outbound leg so it does not cut that leg
            // short; Return turns it back on.
            disableOutSideDespawn = true;
            base.Shot(rayOffset);
        }

        protected override void Update()
        {
            sonicBoomTime += Time.deltaTime;
            // Normalised time runs 0→1 outward and 1→0 on return, so the return retraces the curve
            // backwards.
            float t = Mathf.Clamp(isBacked ? 1.0f - (sonicBoomTime / duration) : (sonicBoomTime / duration ), 0f, 1f);
            float velocity = curve.Evaluate(t) * bulletSpeed;
            Velocity = transform.forward * velocity;
            base.Update();

            // The curve reaching exactly zero speed on the way out triggers the turn. A curve that
            // never hits 0 leaves the turn to blocking hits.
            if (velocity == 0 && !isBacked)
            {
                Return();
            }
        }

        protected override HitPenetrateType HitHook(RaycastHit hit, HitPenetrateType type)
        {
            if (hitInfo != null && hitInfo.hitter != null && hitInfo.hitter.targetBase != null)
            {
                TargetBase targetBase = hitInfo.hitter.targetBase;
                if (targetBase.guardLevel == GuardLevels.Enemy)
                {
                    type = HitPenetrateType.Can;
                }
                else if (targetBase.guardLevel == GuardLevels.NoPenetrate)
                {
                    return HitPenetrateType.Cannot;
                }
            }

            // On the outbound leg a blocking hit becomes the turning point. A nonzero hit distance
            // pulls the bullet back 0.5 units from the hit at its own height. It then turns and
            // reports Can so it keeps flying.
            if (!isBacked && type != HitPenetrateType.Can)
            {
                if (hit.distance != 0f)
                {
                    transform.position = new Vector3(hit.point.x, transform.position.y, hit.point.z);
                    transform.position -= transform.forward * 0.5f;
                }
                hitCount = 0;
                Return();
                if (hitInfo != null)
                {
                    // The object that caused the turn goes back into the hit record after Return
                    // clears it, so the returning bullet does not strike it again.
                    hittedGameObjects[GetBulletHitterGameObject(hitInfo.hitter)] = true;
                }
                return HitPenetrateType.Can;
            }

            return type;
        }

        private void Return()
        {
            isBacked = true;
            hittedGameObjects.Clear();
            transform.forward = -initialForward;
            // A returnDamageRate of 2 doubles the damage multiplier for the return leg, for
            // example from 1 to 2.
            DamageMulti *= returnDamageRate;
            bulletSpeed *= returnSpeedRate;
            sonicBoomTime = 0f;
            effectSet.normalEffect = effectSet.brakeEffect;
            disableOutSideDespawn = false;
            existTime = 0f;
        }
    }
}
