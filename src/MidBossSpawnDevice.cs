/*
 * Plays a mid-boss arrival from a floor device after MidBossSpawner calls Spawn. A warning sound
 * and steam come first. A JumpChan boss gets two shaking slams before appearing; any other enemy
 * appears as the device sinks and the floor blockers are removed. While arriving, the enemy
 * ignores obstacle layers and has no silhouette, and both are restored at the end.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

namespace Alvimex
{
    public class MidBossSpawnDevice : MonoBehaviour {
        [SerializeField]
        private Transform downDevice;

        [SerializeField]
        private float downDuration;

        [SerializeField]
        private float downDelay;

        [SerializeField]
        private AudioClip warningClip;

        [SerializeField]
        private EffectDefine steamEffect;

        [SerializeField]
        private EffectDefine downEffect;

        [SerializeField]
        private GameObject[] disables;

        [SerializeField]
        private LightEffect lightEffect;

        [SerializeField]
        private AudioClip jumpClip;

        [SerializeField]
        private AudioClip stuckClip;

        [SerializeField]
        private GameObject col;

        [SerializeField]
        private GameObject offObject;

        [SerializeField]
        private SpriteRenderer topFloorRenderer;

        [SerializeField]
        private Material noZWrite;

        private Enemy enemy;

        public void Spawn(Enemy enemy) {
            this.enemy = enemy;
            StartCoroutine(SpawnCoroutine());
        }

        private IEnumerator SpawnCoroutine() {
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(warningClip);
            yield return new WaitForSeconds(warningClip.length);
            lightEffect.ManualStart(0, -1f);
            steamEffect.Play();
            yield return new WaitForSeconds(downDelay);
            if (enemy is JumpChan) {
                // Each of the two slam cycles is 0.2 s down, a sound and a shake, 0.1 s back up,
                // then 0.5 s. SetLink ties each tween to this GameObject.
                for (int i = 0; i < 2; i++) {
                    yield return downDevice.DOLocalMove(new Vector3(0f, 1.09f, -0.92f), 0.2f)
                                           .SetEase(Ease.InSine).SetLink(gameObject).WaitForCompletion();
                    SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(stuckClip);
                    SingletonMonoBehaviour<CameraManager>.Inst.Shake(ShakeType.High);
                    yield return downDevice.DOLocalMove(new Vector3(0f, 2.009134f, 0f), 0.1f)
                                           .SetEase(Ease.OutSine).SetLink(gameObject).WaitForCompletion();
                    yield return new WaitForSeconds(0.5f);
                }

                yield return new WaitForSeconds(0.5f);
                ActivateEnemy(enemy);
                SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(jumpClip);
                yield return new WaitForSeconds(1.25f);
            }
            else {
                // The sink tween is not awaited. With downDuration 2, the blockers drop at 1 s,
                // and the shared wait below ends at 2 s as the tween finishes.
                ActivateEnemy(enemy);
                downEffect.Play();
                downDevice.DOLocalMove(new Vector3(0f, 0f, -2.01f), downDuration).SetEase(Ease.InOutSine).SetLink(gameObject);
                yield return new WaitForSeconds(downDuration / 2f);
                foreach (var d in disables) {
                    d.SetActive(false);
                }

                col.SetActive(false);
            }

            yield return new WaitForSeconds(downDuration / 2f);
            if (enemy is not JumpChan) {
                topFloorRenderer.material = noZWrite;
                offObject.SetActive(false);
            }

            // Clearing excludeLayers lets the enemy collide with obstacles again, and the
            // silhouette returns only if the enemy is still alive.
            enemy.CharacterController.excludeLayers = 0;
            if (!enemy.IsDead()) {
                enemy.CharacterEffect.ToggleSilhouette(true);
            }
        }

        /// <summary>
        /// This runs for both kinds of boss, and the BossStart event carries a one-item list
        /// holding this enemy.
        /// </summary>
        private void ActivateEnemy(Enemy enemy) {
            enemy.gameObject.SetActive(true);
            enemy.CharacterController.excludeLayers = LayerMasks.obstableMask;
            enemy.CharacterEffect.ToggleSilhouette(false);
            TriggerBossStart(enemy);
        }

        private void TriggerBossStart(Enemy enemy) {
            var eventType = SystemEventTypes.BossStart;
            var enemies = new List<Enemy> {enemy};
            KdSubject.Trigger(new SystemEventData(eventType, enemies));
        }
    }
}
