/*
 * Plays the last-boss door opening once, the first time a player-layer collider stays in its
 * trigger. StartOpen runs as a coroutine: the emission sprites tween to blue, the two bars slide
 * apart, the fog is switched on, and after openDelay the doors slide outward along local X with
 * sound and effects. Every tween is linked to this GameObject. TogglerCol lets other code switch
 * collision detection on the door's Rigidbody on or off.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// ラスボス戦の扉の演出
    /// </summary>
    public class LastBossDoor : MonoBehaviour
    {
        [SerializeField]
        private Transform doorL;
        [SerializeField]
        private Transform doorR;
        [SerializeField]
        private Transform barL;
        [SerializeField]
        private Transform barR;
        [SerializeField]
        private float barY;
        [SerializeField]
        private float doorX;
        [SerializeField]
        private SpriteRenderer[] emissionSprites;
        [SerializeField, ColorUsage(true, true)]
        private Color blueEmission;

        #region サウンド

        [SerializeField]
        private AudioClip emissionClip;
        [SerializeField]
        private AudioSource openDoorSource;

        #endregion

        #region エフェクト

        [SerializeField]
        private EffectDefine unlockEffect;
        [SerializeField]
        private EffectDefine unlockEndEffect;
        [SerializeField]
        private EffectDefine startEffect;
        [SerializeField]
        private EffectDefine endEffect;

        #endregion

        [SerializeField]
        private float emissionDuration;
        [SerializeField]
        private float unlockDuration;

        [SerializeField]
        private float openDelay;
        [SerializeField]
        private float openDuration;
        [SerializeField]
        private GameObject fog;

        private bool isOpened;

        public void TogglerCol(bool isOn)
        {
            // This only toggles detectCollisions. Triggers and colliders stay enabled.
            GetComponent<Rigidbody>().detectCollisions = isOn;
        }

        IEnumerator StartOpen()
        {
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(emissionClip);
            for (int i = 0; i < emissionSprites.Length; i++)
            {
                emissionSprites[i].material.DOColor(blueEmission, Consts.emissionColorId, emissionDuration).SetLink(gameObject);
            }

            // Waits out the emission tween before the bars start to move.
            yield return new WaitForSeconds(emissionDuration);
            unlockEffect.Play();
            barL.DOMove(barL.position + barL.up * barY, unlockDuration).SetEase(Ease.InCubic).SetLink(gameObject);
            // Both bars use barL.up, so they move in opposite directions along the same axis. The
            // next step is timed by the WaitForSeconds below, not by this tween.
            barR.DOMove(barR.position - barL.up * barY, unlockDuration).SetEase(Ease.InCubic).SetLink(gameObject).WaitForCompletion();
            // unlockEndEffect fires 0.06 seconds before the bars reach their end positions.
            yield return new WaitForSeconds(unlockDuration - 0.06f);
            unlockEndEffect.Play();
            //霧と炎を展開
            fog.SetActive(true);

            yield return new WaitForSeconds(openDelay);
            openDoorSource.Play();
            startEffect.Play(transform.position, Vector3.forward, 2);

            doorL.DOLocalMoveX(-doorX, openDuration).SetEase(Ease.InCubic).SetLink(gameObject);
            // Only doorR is awaited. Both doors share openDuration, so they finish together.
            yield return doorR.DOLocalMoveX(doorX, openDuration).SetEase(Ease.InCubic).SetLink(gameObject).WaitForCompletion();
            openDoorSource.Stop();
            endEffect.Play(transform.position, Vector3.forward, 2);
        }

        private void OnTriggerStay(Collider other)
        {
            // OnTriggerStay runs every physics step while the player is inside, so isOpened makes
            // the sequence start only once.
            if (isOpened) { return; }
            if (LayerMasks.IsPlayerLayer(other.gameObject.layer))
            {
                isOpened = true;
                StartCoroutine(StartOpen());
            }
        }
    }
}
