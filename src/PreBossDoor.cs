/*
 * Slides a two-leaf door open the first time the player stays in its trigger while it is unlocked.
 * Opening tweens both leaves linearly to mirrored world X positions. It also plays a start sound,
 * shakes the camera, lights an optional red light and switches HUD sprites on one by one. After
 * openDuration, EndOpen plays the end sound and snaps everything to its final state. The tweens
 * die on disable, so disabling mid-open jumps to the open state.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace Alvimex
{
    public class PreBossDoor : MonoBehaviour
    {
        [SerializeField] private Transform doorL;
        [SerializeField] private Transform doorR;
        [SerializeField] private AudioClip startClip;
        [SerializeField] private AudioClip endClip;
        [SerializeField] private float doorEndX;
        [SerializeField] private float openDuration;
        [SerializeField] private LightEffect redLight;
        [SerializeField] private List<SpriteRenderer> huds;
        [SerializeField] private Collider triggerCollider;
        
        private bool isOpening;
        private bool isOpened;
        private bool isLocked;

        /// <summary>
        /// Without a red light the HUD sprites are neither hidden here nor animated by HudOn; they
        /// are only switched on when opening ends.
        /// </summary>
        private void Awake()
        {
            if (redLight == null)
            {
                return;
            }

            redLight.gameObject.SetActive(false);
            foreach (var hud in huds)
            {
                hud.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Using Stay rather than Enter means a player already inside when the door is unlocked
        /// starts it on the next physics step.
        /// </summary>
        private void OnTriggerStay(Collider other)
        {
            if (other.gameObject.layer.IsPlayerLayer())
            {
                StartOpen();
            }
        }

        private void StartOpen()
        {
            // These guards let the door open only once. Locking blocks a start but does not stop
            // an opening already under way.
            if (isOpening || isOpened || isLocked)
            {
                return;
            }

            isOpening = true;
            doorL.DOMoveX(-doorEndX, openDuration)
                .SetEase(Ease.Linear)
                .SetLink(gameObject, LinkBehaviour.KillOnDisable);
            doorR.DOMoveX(doorEndX, openDuration)
                .SetEase(Ease.Linear)
                .SetLink(gameObject, LinkBehaviour.KillOnDisable);

            SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(startClip);
            if (redLight != null)
            {
                redLight.ManualStart();
            }

            SingletonMonoBehaviour<CameraManager>.Inst.ForceShake(0.5f, openDuration);
            this.InvokeDelayTime(openDuration, EndOpen);
            StartCoroutine(HudOn());
        }

        /// <summary>
        /// Lights the sprites in random order. Each starts at a random power of 6–9 for about one
        /// frame, then tweens from 0 to 4 over 1 s, with a 0.25–0.75 s pause before the next
        /// sprite.
        /// </summary>
        private IEnumerator HudOn()
        {
            if (redLight == null)
            {
                yield break;
            }

            huds.Shuffle();
            foreach (var hud in huds)
            {
                hud.gameObject.SetActive(true);
                hud.material.SetFloat(Consts.powerId, Random.Range(6f, 9f));
                yield return new WaitForSeconds(0.016f);
                
                DOVirtual.Float(0f, 4f, 1f, (tweenValue) =>
                {
                    hud.material.SetFloat(Consts.powerId, tweenValue);
                })
                    .SetLink(gameObject, LinkBehaviour.KillOnDisable);
                yield return new WaitForSeconds(Random.Range(0.25f, 0.75f));
            }
        }

        private void EndOpen()
        {
            SingletonMonoBehaviour<CameraManager>.Inst.Shake(ShakeType.Low);
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(endClip);
            OnEndOpen();
        }

        /// <summary>
        /// OnDisable also calls this, so it sets the final leaf positions and a HUD power of 4
        /// directly instead of relying on the killed tweens.
        /// </summary>
        private void OnEndOpen()
        {
            if (huds != null)
            {
                foreach (var hud in huds)
                {
                    hud.gameObject.SetActive(true);
                    hud.material.SetFloat(Consts.powerId, 4f);
                }
            }

            isOpening = false;
            isOpened = true;
            doorL.transform.SetPositionX(-doorEndX);
            doorR.transform.SetPositionX(doorEndX);
        }

        public void ToggleLock(bool toggle)
        {
            isLocked = toggle;
        }
        

        private void OnDisable()
        {
            if (isOpening)
            {
                OnEndOpen();
            }
        }
    }
}
