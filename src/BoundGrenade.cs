/*
 * Drives a pooled grenade that bounces, arms itself, then explodes after a fuse. Collisions with
 * the ground or obstacle layers play bounce sounds that fade. A ground hit can also arm the
 * grenade early. Update runs the fuse, starts a warning particle in the last second, then plays
 * the explosion effect and returns the grenade to the pool.
 */
using PathologicalGames;
using UnityEngine;

namespace Alvimex
{
    public class BoundGrenade : MonoBehaviour
    {
        [SerializeField]
        private float explosionDelay;
        [SerializeField]
        private float minExplosionStartTime;
        [SerializeField]
        private EffectDefine explosionEffect;
        [SerializeField]
        private AudioClip boundClip;
        [SerializeField]
        private ParticleSystem redParticle;

        private SpawnPool pool;

        private float tmpTime;
        private float minExplosionStartTimer;
        private bool isReady;
        private Rigidbody rigid;
        private int boundCount;
        private void Awake()
        {
            rigid = GetComponent<Rigidbody>();
        }

        /// <summary>
        /// Pooled instances are reused, so the counters and flags are reset on each spawn. The
        /// arming deadline is an absolute time: spawned at 10 s with minExplosionStartTime 2 gives
        /// 12 s.
        /// </summary>
        protected virtual void OnSpawned(SpawnPool pool)
        {
            this.pool = pool;
            tmpTime = 0;
            isReady = false;
            boundCount = 0;
            minExplosionStartTimer = Time.time + minExplosionStartTime;
        }
        private void Update()
        {
            // Falling below y = -1 sends it back to the pool without exploding.
            if (transform.position.y <= -1)
            {
                pool.Despawn(transform);
                return;
            }

            // Until it is armed, by the deadline or a ground hit, the fuse does not advance.
            if (!isReady)
            {
                if (Time.time >= minExplosionStartTimer)
                {
                    isReady = true;
                }
                return;
            }
            tmpTime += Time.deltaTime;
            // The fuse counts from arming, not from spawning. With explosionDelay 3, the red
            // particle starts once tmpTime reaches 2.
            if (explosionDelay - tmpTime <= 1f && redParticle.isStopped)
            {
                redParticle.Play();
            }
            if (tmpTime >= explosionDelay)
            {
                explosionEffect.Play(transform.position, Vector3.forward, 1f, 1f);
                pool.Despawn(transform);
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.layer == LayerMasks.groundLayer || collision.gameObject.layer == LayerMasks.obstacleLayer)
            {
                if (boundCount < 3)
                {
                    // Volume fades with each bounce: 1, then about 0.67, then about 0.33. From the
                    // fourth bounce on, no sound plays.
                    SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(boundClip, (3 - boundCount) / 3f, 1f);
                }
                boundCount++;
                if (collision.gameObject.layer == LayerMasks.groundLayer)
                {
                    isReady = true;
                    // Integer Random.Range gives 0 to 359 degrees, and the velocity is spun about
                    // the vertical axis without changing its speed.
                    rigid.velocity = Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up) * rigid.velocity;
                }
            }
        }
    }
}
