/*
 * Runs the first talk of the prolog. The first trigger contact, while the player is neither dead
 * nor reviving, locks input and makes the player invincible. Play then fades, stages the scene and
 * steps through speech bubbles in a set order. At given lines it drops a chocolate pickup, turns
 * the chief, or hands off to a memory scene and waits until ReturnFromMemory is called. Finish
 * restores input and the crowd and calls PrologEnd on PrologHakaseCaptured; OnExplosion later
 * freezes this scene.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using System.Collections;
using UnityEngine.Playables;

namespace Alvimex
{
    public class PrologTalkFellow : MonoBehaviour
    {
        [SerializeField] float fadeDuration = 0.5f;
        [SerializeField] float fadeOutedDuration = 0.5f;

        [SerializeField] PrologHakaseCaptured prologHakaseCaptured;

        [SerializeField] FukidashiPoint[] fukidashiPoints;
        [SerializeField] SkeletonAnimation chief;
        [SerializeField] SkeletonAnimation fellow;
        [SerializeField] SkeletonAnimation roboko1;
        [SerializeField] SkeletonAnimation roboko2;
        [SerializeField] SkeletonAnimation heroine;
        /// <summary>
        /// Crowd behaviours, disabled during the talk and again on the explosion.
        /// </summary>
        [SerializeField] People[] peoples;
        [SerializeField] Transform playerPoint;

        [SerializeField] int[] fukidashiPointOrders;
        [SerializeField] GameObject dog;

        [SerializeField, Header("Choco")] DropHp hpPrefab;
        [SerializeField] Transform chocoPoint;
        [SerializeField] int chocoFukidashiIndex;
        [SerializeField, Header("Memory")] MemoryScene[] memoryScenes;
        /// <summary>
        /// Line indices after which a memory scene plays, in the order of memoryScenes; they must
        /// rise, since only the next entry is checked.
        /// </summary>
        [SerializeField] int[] memoryOrders;
        [SerializeField] int chiefLookIndex;

        Player player;

        void Start()
        {
            foreach (var people in peoples)
            {
                people.enabled = false;
            }
            home = (Home)PlayingManager.Inst.Room;
            player = PlayingManager.Inst.Player;
            dog.gameObject.SetActive(false);
            chief.AnimationState.SetAnimation(2, "Idle_L", true);
            roboko2.AnimationState.SetAnimation(3, "OffCane", false);
            fellow.AnimationState.SetAnimation(2, "Fellow_Idle", true);
        }

        /// <summary>
        /// Set on the first qualifying trigger so the talk plays once.
        /// </summary>
        bool isExecuted;
        IEnumerator Play()
        {
            yield return ScreenEffect.Inst.FadeOut(fadeDuration);
            player.Move(playerPoint.position);
            player.Aim.SetDir(Dir8.E);
            // The player's skeleton is hidden during the talk and shown again before Finish.
            player.skAnim.gameObject.SetActive(false);
            chief.AnimationState.SetAnimation(2, "Idle_R", true);
            heroine.gameObject.SetActive(true);
            heroine.AnimationState.SetAnimation(1, "Prolog/SE", true);
            yield return new WaitForSeconds(fadeOutedDuration);
            yield return ScreenEffect.Inst.FadeReset(fadeDuration);

            for (int i = 0; i < fukidashiPointOrders.Length; i++)
            {
                // The choco drop and the chief's turn happen before the bubble of that index is
                // shown.
                if (i == chocoFukidashiIndex)
                {
                    DropChoco();
                }

                if (i == chiefLookIndex)
                {
                    chief.AnimationState.SetAnimation(2, "Idle_L", true);
                }

                isFukidashiComplete = false;
                fukidashiPoints[fukidashiPointOrders[i]].Show("M_FirstTalk" + i, onComplete: OnCompleteFukidashi);

                yield return new WaitUntil(() => isFukidashiComplete);

                if (memoryIndex < memoryOrders.Length && i == memoryOrders[memoryIndex])
                {
                    yield return ToMemory();
                    // Incremented after the return so ReturnFromMemoryCoroutine hides the same
                    // scene that was shown.
                    memoryIndex++;
                }
            }

            yield return ScreenEffect.Inst.FadeOut(fadeDuration);

            chief.transform.parent.gameObject.SetActive(false);
            dog.gameObject.SetActive(true);

            CameraManager.Inst.ResetDefaultBlendTime();
            player.skAnim.gameObject.SetActive(true);
            heroine.gameObject.SetActive(false);
            yield return new WaitForSeconds(fadeOutedDuration);
            yield return ScreenEffect.Inst.FadeReset(fadeDuration);
            Finish();
        }

        bool isFukidashiComplete;
        void OnCompleteFukidashi()
        {
            isFukidashiComplete = true;
        }

        void Finish()
        {
            // Undoes the invincibility and input lock set in OnTriggerStay.
            PlayingManager.Inst.Player.SetForceInvincible(false);
            InputManager.Inst.EnablePlayerInput();
            foreach (var people in peoples)
            {
                people.enabled = true;
            }
            prologHakaseCaptured.PrologEnd();
        }

        void DropChoco()
        {
            var hp = Instantiate(hpPrefab, chocoPoint.position, Quaternion.identity);
            hp.SetHp(1);
            hp.GetComponentInChildren<ItemEffect>().gameObject.SetActive(false);
            // The direction toward the player gets y forced to 1 before normalizing, giving an
            // upward toss at speed 4; a player straight along +x gives (1, 1, 0) normalized times
            // 4, about (2.83, 2.83, 0).
            var forceDir = (player.transform.position - chocoPoint.position).normalized;
            forceDir.y = 1;
            hp.GetComponent<Rigidbody>().velocity = forceDir.normalized * 4f;
            player.Emote(Emos.Heart);
            heroine.AnimationState.SetAnimation(0, "FinalCut/Idle3", true).MixDuration = 0.2f;
        }

        int memoryIndex;
        IEnumerator ToMemory()
        {
            yield return ScreenEffect.Inst.FadeOut(fadeDuration);
            // Only the first memory switches the heroine to Prolog/Idle.
            if (memoryIndex == 0)
            {
                heroine.AnimationState.SetAnimation(0, "Prolog/Idle", true).MixDuration = 0.2f;
            }
            home.lights.SetActive(false);
            var memory = memoryScenes[memoryIndex];
            memory.gameObject.SetActive(true);
            // The memory scene receives this reference; ReturnFromMemory is what ends the wait
            // below.
            memory.PrologTalkFellow = this;

            isWaitMemory = true;
            yield return new WaitUntil(() => !isWaitMemory);
        }
        bool isWaitMemory;
        Home home;
        public void ReturnFromMemory()
        {
            StartCoroutine(ReturnFromMemoryCoroutine());
        }
        /// <summary>
        /// Restores home volume, lights, camera and HUD behind a fade, then releases ToMemory's
        /// wait.
        /// </summary>
        IEnumerator ReturnFromMemoryCoroutine()
        {
            yield return ScreenEffect.Inst.FadeOut(fadeDuration);
            home.SetVolume();
            home.lights.SetActive(true);
            memoryScenes[memoryIndex].gameObject.SetActive(false);
            CameraManager.Inst.DisableSubVCam();
            GUIManager.Inst.ToggleHUD(true);
            yield return new WaitForSeconds(fadeOutedDuration);
            yield return ScreenEffect.Inst.FadeReset(fadeDuration);
            isWaitMemory = false;
        }

        public void OnExplosion()
        {
            foreach (var people in peoples)
            {
                people.enabled = false;
            }
            fellow.AnimationState.SetAnimation(2, "Surprise", true);
            roboko1.AnimationState.SetAnimation(2, "Event/Sad", true);
            roboko2.AnimationState.SetAnimation(2, "Confuse", true);
            roboko1.skeleton.ScaleX = roboko2.skeleton.ScaleX = -1;
            enabled = false;
        }

        private void OnTriggerStay(Collider other)
        {
            if (isExecuted)
            {
                return;
            }

            // Entry is skipped while the player is dead or reviving, and retried on later stays
            // since isExecuted is still false.
            if (player.Character.animParam.revive || player.Character.animParam.dead)
            {
                return;
            }

            isExecuted = true;

            PlayingManager.Inst.Player.SetForceInvincible(true);
            InputManager.Inst.DisablePlayerInput();
            StartCoroutine(Play());
        }
    }
}
