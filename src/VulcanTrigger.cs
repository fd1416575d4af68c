/*
 * Single-bullet gun whose cooldown multiplier ramps from fromCooldown to 1 over warmUpDuration
 * from the first shot of a burst, while vulcanAudio plays. Dashing or OnShotExit ends the warm-up
 * and resets the multiplier.
 */
using UnityEngine;

namespace Alvimex {
    public class VulcanTrigger : SingleGunTrigger {
        [SerializeField]
        float fromCooldown;
        [SerializeField]
        float warmUpDuration;
        [SerializeField]
        AudioSource vulcanAudio;

        bool isWarmUp;
        float tmpTime;
        float cooldownMulti;

        void Update() {
            if(isWarmUp) {
                tmpTime += Time.deltaTime;
                // Lerp clamps, so after warmUpDuration the multiplier stays at 1; e.g.
                // fromCooldown 3 at half the duration gives 2.
                cooldownMulti = Mathf.Lerp(fromCooldown, 1f, tmpTime / warmUpDuration);

                if(SingletonMonoBehaviour<PlayingManager>.Inst.Player.Character.MovementState.CurrentState == KdMovementStates.Dashing) {
                    OnShotExit();
                }
            }
        }

        public override void OnShotExit() {
            isWarmUp = false;
            tmpTime = 0f;
            cooldownMulti = fromCooldown;
            vulcanAudio.Stop();
        }

        public override void Shot() {
            // Only the first shot of a sequence starts the ramp and the audio; later shots keep
            // the running timer.
            if(!isWarmUp) {
                tmpTime = 0f;
                cooldownMulti = fromCooldown;
                isWarmUp = true;
                vulcanAudio.Play();
            }

            base.Shot();
        }

        public override float CooldownMulti() {
            return cooldownMulti;
        }
    }
}
