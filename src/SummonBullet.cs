/*
 * A summoned enemy bullet that grows from 0.1 to full scale after spawning, lives for
 * existDuration, then shrinks away with a sound and despawns. Its collider and ray stay off during
 * the grow-in and turn off again when the shrink begins. An effect plays on despawn only if the
 * bullet recorded a hit.
 */
using UnityEngine;
using DG.Tweening;
using PathologicalGames;

namespace Alvimex
{
    public class SummonBullet : EnemyProjectile
    {
        [SerializeField]
        private float existDuration;
        [SerializeField]
        private EffectDefine effect;

        [SerializeField]
        private float scaleDuration;
        [SerializeField]
        private Collider col;
        [SerializeField]
        private AudioClip vanishClip;

        protected override void OnSpawned(SpawnPool pool)
        {
            base.OnSpawned(pool);
            tmpTime = 0.0f;
            transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

            rayEnabled = false;
            col.enabled = false;

            // Both tweens are linked to the object, so DOTween kills them when it is disabled and
            // their callbacks don't fire on a pooled, inactive bullet.
            transform.DOScale(Vector3.one, scaleDuration).SetLink(gameObject, LinkBehaviour.KillOnDisable).onComplete = () =>
            {
                col.enabled = true;
                rayEnabled = true;
            };
        }

        float tmpTime;
        protected override void Update()
        {
            base.Update();

            tmpTime += Time.deltaTime;
            // Requiring rayEnabled starts the shrink once and waits for the grow-in to finish when
            // existDuration is shorter than scaleDuration.
            if(rayEnabled && existDuration <= tmpTime)
            {
                col.enabled = false;
                SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(vanishClip, 1f, 1f);
                rayEnabled = false;
                transform.DOScale(Vector3.zero, scaleDuration).SetLink(gameObject, LinkBehaviour.KillOnDisable).onComplete = () =>
                {
                    Despawn();
                };
            }
        }

        public override void Despawn()
        {
            if (hitInfo != null)
            {
                effect.Play(transform.position, Vector3.forward, 1.0f, 1.0f);
            }

            base.Despawn();
        }
    }
}
