/*
 * Brings the last boss up on an elevator floor. StartAnim moves the boss into the background and
 * parents it to the floor. Anim then opens the doors, moves the elevator to the origin, returns
 * the boss to the enemy layer and the room, fades and hides the floor and hole, and calls the
 * callback. SetBoss must run first so lastBoss is set. Cancel jumps straight to the same end state
 * without calling the callback.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

namespace Alvimex
{
    public class LastBossElevator : MonoBehaviour
    {
        [SerializeField] Transform elevator;
        [SerializeField] Transform doorL;
        [SerializeField] Transform doorR;
        [SerializeField] SpriteRenderer floorRenderer;
        [SerializeField] float doorX = 5.85f;
        [SerializeField] float endDelay;
        [SerializeField] float startDelay = 1f;
        [SerializeField] float floorFadeOutDuration = 1f;
        [SerializeField] EffectDefine elevatorEndEffect;
        [SerializeField] AudioSource elevatorLoop;
        /// <summary>
        /// Every tween is linked to this object, so destroying it in Cancel kills any tween still
        /// running.
        /// </summary>
        [SerializeField] GameObject tweenLink;
        [SerializeField] GameObject hole;
        Boss lastBoss;
        Coroutine coroutine;
        public void SetBoss(Boss lastBoss)
        {
            this.lastBoss = lastBoss;
        }

        public void StartAnim(UnityAction OnComplete)
        {
            lastBoss.skAnim.gameObject.layer = LayerMasks.defaultLayer;
            lastBoss.skAnim.GetComponent<MeshRenderer>().sortingLayerName = "Background";
            lastBoss.transform.SetParent(floorRenderer.transform);
            lastBoss.Move(floorRenderer.transform.position);
            lastBoss.CharacterController.enabled = false;

            coroutine = StartCoroutine(Anim(OnComplete));
        }
        IEnumerator Anim(UnityAction OnComplete)
        {
            yield return new WaitForSeconds(startDelay);
            elevatorLoop.Play();
            doorL.DOLocalMoveX(-doorX, 1f).SetLink(tweenLink);
            doorR.DOLocalMoveX(doorX, 1f).SetLink(tweenLink);

            // Waits for the 2-second rise to finish; the doors open over the first second of it.
            yield return elevator.DOMove(Vector3.zero, 2f).SetEase(Ease.OutSine).SetLink(tweenLink).WaitForCompletion();
            elevatorLoop.Stop();
            elevatorEndEffect.Play();
            SetBoss();

            yield return floorRenderer.DOFade(0f, floorFadeOutDuration).SetLink(tweenLink).WaitForCompletion();

            floorRenderer.gameObject.SetActive(false);
            hole.gameObject.SetActive(false);

            yield return new WaitForSeconds(endDelay);
            OnComplete?.Invoke();
        }
        void SetBoss()
        {
            // Cancel can run before SetBoss was called, so a missing boss is skipped.
            if (lastBoss == null)
            {
                return;
            }
            lastBoss.skAnim.gameObject.layer = LayerMasks.enemyLayer;
            lastBoss.transform.SetParent(PlayingManager.Inst.Room.transform);
            lastBoss.skAnim.GetComponent<MeshRenderer>().sortingLayerName = "Enemy";
        }

        /// <summary>
        /// Stops the sequence and puts the doors, elevator and boss in their final positions at
        /// once; OnComplete is not invoked.
        /// </summary>
        public void Cancel()
        {
            this.StopCoroutineNullOK(coroutine);
            Destroy(tweenLink);
            doorL.transform.SetPositionX(-doorX);
            doorR.transform.SetPositionX(doorX);
            elevator.transform.position = Vector3.zero;
            elevatorLoop.Stop();
            SetBoss();
            floorRenderer.gameObject.SetActive(false);
            hole.gameObject.SetActive(false);
        }
    }
}
