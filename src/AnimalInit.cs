/*
 * Runs a boss fight's opening sequence, in which a second Spine skeleton (robokoSkAnim) acts
 * alongside the boss skeleton. Awake moves that skeleton out of the boss's hierarchy and
 * subscribes OnEvent to the boss's animation events. Init is a coroutine with two paths: a plain
 * entrance, and a "strong" shouting entrance. Named events keyed in the boss's animations add the
 * effects: sound, camera shake, the shout effect, distortion and speed lines. Skip hides the
 * second skeleton.
 */
using System.Collections;
using UnityEngine;
using Spine.Unity;

namespace Alvimex
{
    public class AnimalInit : MonoBehaviour
    {
        [SerializeField]
        private AudioClip initHitClip;
        [SerializeField]
        private AudioClip initSwingClip;

        [SerializeField]
        private EffectDefine initShoutEffect;

        [SerializeField]
        private SkeletonAnimation bossSkAnim;
        [SerializeField]
        private SkeletonAnimation robokoSkAnim;

        [SerializeField]
        private GameObject distortion;
        [SerializeField]
        private EnemyShoutDistortionTrigger shoutDistortionTrigger;

        private void Awake()
        {
            // Reparenting to the boss's grandparent means moving the boss's own parent no longer
            // carries the second skeleton with it.
            robokoSkAnim.transform.SetParent(bossSkAnim.transform.parent.parent);
            // OnEvent receives every event keyed in any boss animation, including those fired
            // while Init plays "Init" and "ShoutSingle".
            bossSkAnim.AnimationState.Event += OnEvent;
        }

        private void OnEvent(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.Name == "InitHit")
            {
                SoundManager.Inst.PlaySEForce(initHitClip);
                CameraManager.Inst.Shake(ShakeType.Low);
                // The hit event switches the second skeleton's base track to a one-shot death
                // animation, wherever its own sequence is.
                robokoSkAnim.AnimationState.SetAnimation(0, "Animal/Dead", false);
            }
            else if (e.Data.Name == "InitTailSwing")
            {
                SoundManager.Inst.PlaySEForce(initSwingClip);
            }
            else if (e.Data.Name == "InitShout")
            {
                initShoutEffect.Play();
                shoutDistortionTrigger.StartShot();
                CameraManager.Inst.ForceShake(1f, 1f, 1);
                distortion.SetActive(true);
                // The distortion object is shown for one second, then hidden by a delayed
                // callback.
                this.InvokeDelayTime(1f, () => distortion.SetActive(false));
                GUIManager.Inst.PlaySpeedLine(1.5f, 0.35f, Color.white);
            }
        }

        /// <summary>
        /// The delay value is offset differently per path. For example, with delay 1.5 the plain
        /// path waits 1.3 s and the strong path waits 1.1 s before the next step.
        /// </summary>
        public IEnumerator Init(bool isStrong, float delay)
        {
            if (!isStrong)
            {
                bossSkAnim.AnimationState.SetAnimation(0, "Idle", true);

                robokoSkAnim.AnimationState.SetAnimation(1, "Equip/Spear", false);
                yield return new WaitForSeconds(delay - 0.2f);
                // The spear overlay on track 1 is cleared at once (mix 0) just before the second
                // skeleton starts moving.
                robokoSkAnim.AnimationState.SetEmptyAnimation(1, 0f);

                var robokoBishyoryoIdle = robokoSkAnim.AnimationState.SetAnimation(0, "Animal/Go", false);
                yield return new WaitForSeconds(0.5f);

                var bossInit = bossSkAnim.AnimationState.SetAnimation(1, "Init", false);
                // Waits for the boss's one-shot "Init" entry to finish, then fades track 1 out
                // over 0.1 s so the looping "Idle" on track 0 shows again.
                yield return new WaitUntil(() => bossInit.IsComplete);
                bossSkAnim.AnimationState.SetEmptyAnimation(1, 0.1f);
            }
            else
            {
                bossSkAnim.AnimationState.SetAnimation(0, "StrongInitIdle", true);
                robokoSkAnim.AnimationState.SetAnimation(0, "SE/Idle", true);
                robokoSkAnim.AnimationState.SetAnimation(1, "Equip/Spear", false);
                yield return new WaitForSeconds(delay - 0.4f);

                var bossInit = bossSkAnim.AnimationState.SetAnimation(0, "ShoutSingle", false);
                yield return new WaitUntil(() => bossInit.IsComplete);
                // After the single shout, track 0 loops "Shouting" while the second skeleton
                // switches to a sad loop.
                bossSkAnim.AnimationState.SetAnimation(0, "Shouting", true);
                robokoSkAnim.AnimationState.SetAnimation(0, "Event/Sad", true);

                yield return new WaitForSeconds(1f);
                robokoSkAnim.AnimationState.SetAnimation(0, "Animal/Dead2", false);
                robokoSkAnim.AnimationState.SetEmptyAnimation(1, 0f);

                yield return new WaitForSeconds(0.5f);
                // Ensures the distortion object ends hidden once the strong sequence finishes.
                distortion.SetActive(false);
            }

        }

        public void Skip()
        {
            // Only hides the second skeleton; a running Init coroutine is not stopped here.
            robokoSkAnim.gameObject.SetActive(false);
        }
    }

}
