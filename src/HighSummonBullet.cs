/*
 * A pooled projectile that flies to Destination and hovers there while its rotators spin up and
 * its emission brightens over existDuration. It then releases bulletNum bullets aimed at the
 * player one by one before despawning. On spawn it grows from 0.1 to full scale, with its collider
 * and ray disabled until the tween finishes. Update steers toward Destination until within
 * reachDistance; only after that does it run the timer that starts Explosion once.
 */
using DG.Tweening;
using PathologicalGames;
using System.Collections;
using UnityEngine;

namespace Alvimex {
    public class HighSummonBullet : EnemyProjectile {
        private readonly Color color = new Color(0.1187965f, 0f, 0.7490196f);

        [SerializeField, Header("HighSummon")]
        private Transform bulletPrefab;
        [SerializeField]
        private int bulletNum;
        [SerializeField]
        private float bulletSpeed2;
        [SerializeField]
        private float bulletInterval;
        [SerializeField]
        private AudioClip bulletClip;
        [SerializeField]
        private float existDuration;
        [SerializeField]
        private EffectDefine explosionEffect;


        [SerializeField]
        private float scaleDuration;
        [SerializeField]
        private Collider col;
        [SerializeField]
        private ParticleSystemRenderer mainParticle;
        [SerializeField]
        private Rotator[] rotators;
        [SerializeField]
        private float rotatorSpeedMin;
        [SerializeField]
        private float rotatorSpeedMax;
        [SerializeField]
        private float reachDistance;
        [SerializeField]
        private float emissionPower;

        /// <summary>
        /// isExplosioned keeps Explosion from starting twice, and reached switches Update from
        /// steering to hovering. Both are reset in OnSpawned because instances are reused from the
        /// pool.
        /// </summary>
        private bool isExplosioned, reached;
        private float tmpTime;
        private Material mainMaterial;

        public Vector3 Destination { get; set; }

        protected override void Awake() {
            base.Awake();
            // Renderer.material returns a per-renderer material instance, so the emission changes
            // below affect only this bullet.
            mainMaterial = mainParticle.material;
        }

        public override void Shot(Vector3 rayOffset) {
            base.Shot(rayOffset);
        }

        protected override void OnSpawned(SpawnPool pool) {
            base.OnSpawned(pool);
            isExplosioned = false;
            reached = false;
            tmpTime = 0f;
            transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            rayEnabled = false;
            col.enabled = false;
            // KillOnDisable stops the scale tween if the object is disabled mid-growth. The
            // collider and ray are re-enabled only by the tween's completion.
            transform.DOScale(Vector3.one, scaleDuration).
                SetLink(gameObject, LinkBehaviour.KillOnDisable).onComplete = () => {
                    col.enabled = true;
                    rayEnabled = true;
                };

            mainMaterial.SetColor(Consts.emissionColorId, color);

            for (int i = 0; i < rotators.Length; i++) {
                // Even-index rotators spin negative and odd ones positive, each starting at
                // rotatorSpeedMin.
                rotators[i].degreePerSec.x = (i % 2 == 0 ? -1 : 1) * rotatorSpeedMin;
                rotators[i].gameObject.SetActive(true);
            }
        }

        protected override void Update() {
            base.Update();

            // Destinationにたどり着くまで進む
            if (!reached) {
                if (Vector3.Distance(transform.position, Destination) < reachDistance) {
                    reached = true;
                    Velocity = Vector3.zero;
                } else {
                    // Velocity is re-aimed at Destination every frame at bulletSpeed. The early
                    // return keeps the timer and explosion from advancing until arrival.
                    var velo = Destination - transform.position;
                    velo.Normalize();
                    Velocity = velo * bulletSpeed;
                }
                return;
            }
            transform.Translate(Utils.GetInsideUnitCircle().normalized * Time.deltaTime * 0.001f);

            tmpTime += Time.deltaTime;

            // 回転速度を上げる
            for (int i = 0; i < rotators.Length; i++) {
                // The lerp factor clamps at 1. With existDuration 4, tmpTime 2 gives the midpoint
                // between the minimum and maximum speed, and the emission multiplier below is
                // likewise halfway from 1 to emissionPower.
                var speed = Mathf.Lerp(rotatorSpeedMin, rotatorSpeedMax, tmpTime / existDuration);
                if (rotators[i].degreePerSec.x < rotatorSpeedMax) {
                    rotators[i].degreePerSec.x = (i % 2 == 0 ? -1 : 1) * speed;
                }
            }

            mainMaterial.SetColor(Consts.emissionColorId, color * Mathf.Lerp(1f, emissionPower, tmpTime / existDuration));

            if (!isExplosioned && existDuration <= tmpTime) {
                StartCoroutine(Explosion());
            }
        }

        private IEnumerator Explosion() {
            isExplosioned = true;

            var w = new WaitForSeconds(bulletInterval);
            Vector3 from = transform.position;
            // Bullets start at the low Y plane beneath the hover point. Each is aimed along the
            // flattened direction to the player's position at the moment it spawns.
            from.y = Consts.defaultYPlaneLow;
            for (int i = 0; i < bulletNum; i++) {
                var forward = SingletonMonoBehaviour<PlayingManager>.Inst.Player.center.position - from;
                forward.y = 0;
                var b = Pool.EnemyAttacks.Spawn(bulletPrefab,
                    from,
                    Quaternion.LookRotation(forward)).
                    GetComponent<EnemyProjectile>();
                b.bulletSpeed = bulletSpeed2;
                b.Shot();
                SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(bulletClip, 1f, 1f);
                // One rotator is hidden for each bullet released.
                rotators[i].gameObject.SetActive(false);

                yield return w;
            }

            explosionEffect.Play(transform.position, Vector3.forward, 1f, 1f);

            // Returns the object to the pool it came from; this is skipped if it is already
            // inactive.
            if (gameObject.activeSelf) pool.Despawn(transform);
        }
    }
}
