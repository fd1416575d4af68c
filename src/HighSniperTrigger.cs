/*
 * Sniper that rewards standing still: Update adds up time while there is no movement input, dash
 * or melee and the condition is Normal, and once that reaches the needed duration it plays a sound
 * and shows an effect beside the player. Shot fires one bullet that turns critical, with a doubled
 * damage multiplier, if the threshold is met at that moment. Moving, a shot exit or disabling
 * resets the time and hides the effect.
 */
using UnityEngine;

namespace Alvimex {
    public class HighSniperTrigger : GunTrigger {
        [SerializeField]
        float needStopDuration = 0.6f;
        [SerializeField]
        Transform gunBulletPrefab;
        [SerializeField]
        GameObject stopEffect;
        [SerializeField]
        AudioSource stopSESource;

        /// <summary>停止時間</summary>
        float stopTime;
        bool isStopCritical;
        Player player;

        void Start() {
            player = PlayingManager.Inst.Player;
            // Re-parents the effect to the player's center so it follows the player and not the
            // gun.
            stopEffect.transform.parent = player.center;
        }

        void Update() {
            // While the gun constraint is locked, nothing accumulates or resets, so the stop time
            // is kept.
            if(player.Gun.IsLockGunConstraint) {
                return;
            }

            if(IsStopped()) {
                stopTime += Time.deltaTime;

                if(!isStopCritical && IsStopOK()) {
                    stopSESource.Play();
                    SetEffectPos();
                    stopEffect.SetActive(true);
                    isStopCritical = true;
                }
            } else {
                if(stopSESource.isPlaying) {
                    stopSESource.Stop();
                }
                EndStop();
            }
        }

        bool IsStopOK() {
            return stopTime >= GetNeedStopDuration();
        }

        float GetNeedStopDuration() {
            float cooldown = PlayerStatus.Current.EquipedGun.Data.cooldown *
                             PlayingManager.Inst.Player.Gun.CooldownMulti *
                             PlayerStatus.Current.EquipedGun.cooldownMulti;

            // Effective cooldown is base times player times equipped multiplier; e.g. cooldown 0.5
            // with needStopDuration 0.6 gives 0.4667 s, while cooldown 1.2 keeps 0.6 s.
            return (cooldown <= needStopDuration) ? (cooldown - 0.0333f) : needStopDuration;
        }

        bool IsStopped() {
            if(InputManager.Inst.MoveAction.enabled && player.Character.ConditionState.CurrentState == KdCharacterConditions.Normal) {
                if(InputManager.Inst.Movement.magnitude == 0f && !player.Dash.IsDashing()
                   && !player.Melee.IsMeleeing()) {
                    return true;
                }
            }
            return false;
        }

        void EndStop() {
            isStopCritical = false;
            stopTime = 0.0f;

            stopEffect.SetActive(false);
        }

        void SetEffectPos() {

            Dir8 dir8 = player.Dir8;

            // East and west shift sideways by ±0.16, north and south by -0.15, and diagonals by 0;
            // north-facing directions use a lower, farther-forward position.
            float adjustX = 0f;
            if(dir8 == Dir8.E) {
                adjustX = 0.160f;

            } else if(dir8 == Dir8.W) {
                adjustX = -0.160f;

            } else if(dir8 == Dir8.N || dir8 == Dir8.S) {
                adjustX = -0.150f;
            }

            if(dir8 == Dir8.N || dir8 == Dir8.NE || dir8 == Dir8.NW) {
                stopEffect.transform.localPosition = new Vector3(adjustX, 0.07f, 0.65f);

            } else {
                stopEffect.transform.localPosition = new Vector3(adjustX, 0.291f, 0.275f);

            }

        }

        public override void Shot() {
            var pb = Pool.PlayerAttacks.Spawn(gunBulletPrefab,
                                              transform.position, transform.rotation).GetComponent<PlayerGunBullet>();

            SetPlayerBullet(pb);

            // A critical already set by the caller is kept; only a non-critical shot can become
            // critical from standing still.
            if(!IsCritical) {
                pb.IsCritical = IsStopOK();
                pb.DamageMulti *= pb.IsCritical ? 2 : 1;
            }

            pb.Shot(RayOffset);
        }

        public override void OnShotExit() {
            EndStop();
        }

        void OnDisable() {
            EndStop();
        }
    }
}
