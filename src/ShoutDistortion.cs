/*
 * A pooled target that glides to a destination, hovers there, then fades out and returns to its
 * pool. After SetDest, Update eases from the start point to dest over toDuration, then wanders
 * around dest using Perlin noise. After existDuration it stops blocking ray projectiles and fades
 * its shader values toward zero and black, then despawns. OnSpawned restores the starting shader
 * values captured in Awake and resets all timers. Hits do no damage without BarrierPenetrate; ray
 * projectiles are instead deflected.
 */
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

namespace Alvimex
{
    public class ShoutDistortion : TargetObject
    {
        [SerializeField]
        private float existDuration;
        [SerializeField]
        private float toDuration;
        [SerializeField]
        private float randomMoveSpeed;
        [SerializeField]
        private float randomMagnitude;
        [SerializeField]
        private float distinctDuration;
        [SerializeField]
        private Renderer meshRenderer;

        private Vector3 dest;
        private Vector3 startPos;

        private float tmpTime = 0f;
        private float noiseTime = 0f;
        private float distinctTmpTime = 0f;

        private float defaultDistortionStrength;
        /// <summary>
        /// Property IDs are cached so the per-frame SetFloat and SetColor calls skip string
        /// lookups.
        /// </summary>
        private int strengthID = Shader.PropertyToID("_Strength");
        private int fresnelColorID = Shader.PropertyToID("_FresnelColor");
        private Color defaultFresnelColor;

        protected override void Awake()
        {
            base.Awake();
            // Renderer.material gives this renderer its own material instance, so the fade doesn't
            // touch other objects. The values read here are restored on every spawn.
            defaultDistortionStrength = meshRenderer.material.GetFloat(strengthID);
            defaultFresnelColor = meshRenderer.material.GetColor(fresnelColorID);
        }

        protected override void Update()
        {
            base.Update();

            tmpTime += Time.deltaTime;
            if (tmpTime > toDuration)
            {
                noiseTime += Time.deltaTime;
                float randomX = Mathf.PerlinNoise(noiseTime * randomMoveSpeed, 0f) * randomMagnitude;
                float randomZ = Mathf.PerlinNoise(0f, noiseTime * randomMoveSpeed) * randomMagnitude;
                // PerlinNoise returns about 0 to 1, so subtracting half the magnitude centres the
                // wander. With magnitude 2 the offset spans about -1 to 1 on x and z, and y stays
                // at dest.
                transform.position = dest + new Vector3(randomX - randomMagnitude / 2f, 0, randomZ - randomMagnitude / 2f);
            }
            else
            {
                // The fraction runs from 0 to 1 over toDuration. OutSine moves faster at the
                // start, so at half the time the object is already well past halfway.
                transform.position = Easings.Ease(startPos, dest, tmpTime / toDuration, Ease.OutSine);
            }

            // Uses the same clock as movement, so fading can begin while still easing if
            // existDuration is below toDuration.
            if (tmpTime > existDuration)
            {
                this.mainAttackHitter.ignoreRayProjectile = true;
                distinctTmpTime += Time.deltaTime;
                // Lerp clamps, so after distinctDuration the strength stays at 0 and the colour
                // stays black.
                meshRenderer.material.SetFloat(strengthID, Mathf.Lerp(defaultDistortionStrength, 0, distinctTmpTime / distinctDuration));
                meshRenderer.material.SetColor(fresnelColorID, Color.Lerp(defaultFresnelColor, Color.black, distinctTmpTime / distinctDuration));

                if (this.distinctTmpTime >= this.distinctDuration && gameObject.activeSelf)
                {
                    this.pool.Despawn(transform);
                }
            }
        }

        /// <summary>
        /// The start point is the position at call time, so the object must already be placed when
        /// this is called.
        /// </summary>
        public void SetDest(Vector3 dest)
        {
            this.dest = dest;
            this.startPos = transform.position;
        }

        protected override void OnSpawned(SpawnPool pool)
        {
            base.OnSpawned(pool);
            // Re-enables blocking ray projectiles, which the previous fade turned off.
            this.mainAttackHitter.ignoreRayProjectile = false;
            this.distinctTmpTime = 0;
            this.tmpTime = 0f;
            this.noiseTime = 0f;
            meshRenderer.material.SetFloat(strengthID, defaultDistortionStrength);
            meshRenderer.material.SetColor(fresnelColorID, defaultFresnelColor);
        }

        protected override int CalcDamage(HitInfo hitInfo)
        {
            int damage = base.CalcDamage(hitInfo);
            // Without BarrierPenetrate, damage is forced to 0. A ray projectile is then turned
            // about the Y axis by 15 to 119 degrees (int Range excludes the max), in the direction
            // given by Utils.GetRandomDir.
            if (!this.HasDamageSourceFlag(DamageSourceFlags.BarrierPenetrate))
            {
                damage = 0;
                if (hitInfo.source.TryGetComponent<RayProjectile>(out var projectile))
                {
                    projectile.Velocity = Quaternion.AngleAxis(((float)Utils.GetRandomDir()) * UnityEngine.Random.Range(15, 120), Vector3.up) * projectile.Velocity;
                }
            }
            return damage;
        }


        protected override void OnDamage(HitInfo hitInfo, int damage)
        {
            // Zero-damage hits skip the base damage handling entirely.
            if (damage > 0)
            {
                base.OnDamage(hitInfo, damage);
            }

        }

        protected override void OnNoDamage(HitInfo hitInfo)
        {
            return; // 何もしない
        }

        public override HitPenetrateType CanPenetrate(PenetrateLevels penetratedLevel)
        {
            return HitPenetrateType.Can;
        }
    }
}
