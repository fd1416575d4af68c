/*
 * Spread shotgun that makes a shot critical, with a doubled damage multiplier, when it is fired
 * before a window opened at the previous shot's exit runs out; leaving the Normal condition state
 * closes the window.
 */
using UnityEngine;

namespace Alvimex {
    public class HighShotgunTrigger : MultiGunTrigger {
        [SerializeField]
        float sequenceInterval;

        float criticalTime;
        Player player;

        void Start() {
            player = PlayingManager.Inst.Player;
        }

        void Update() {
            if(player.Character.ConditionState.CurrentState != KdCharacterConditions.Normal) {
                criticalTime = 0f;
            }
        }

        public override void Shot() {
            bool isCriticalTime = Time.time < criticalTime;

            if(!IsCritical && isCriticalTime) {
                IsCritical = true;
                DamageMulti *= 2f;
            }

            base.Shot();
        }

        public override void OnShotExit() {
            base.OnShotExit();
            // For example, a 0.5 s interval and a 0.8 s cool time give a 1.3 s window after this
            // exit.
            criticalTime = Time.time + sequenceInterval + player.Gun.GetCoolTime();
        }
    }
}
