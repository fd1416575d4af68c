/*
 * Charging spread shotgun: OnButtonPressing starts a charge timer, Update starts the charge audio
 * and particles after chargeDelay and plays a sound once ChargeDuration is reached, and Shot
 * narrows the random spread by charge before MultiGunTrigger fires the pellets. OnShotExit hides
 * the effect and resets the charge.
 */
using UnityEngine;

namespace Alvimex {
    public class LaserShotgunTrigger : MultiGunTrigger {
        [SerializeField]
        float minCooldownMulti = 0.3f;
        [SerializeField]
        float chargeDuration;
        [SerializeField]
        float chargeDelay;
        [SerializeField]
        float degreeMin; //チャージ最大時
        [SerializeField]
        float degreeMax; //チャージ0時
        [SerializeField]
        AudioClip chargeEndClip;
        [SerializeField]
        AudioSource chargeAudio;
        [SerializeField]
        ParticleSystem chargeEffect;

        bool isCharging;
        bool charged;
        float tmpTime;

        ParticleSystem[] particles;

        float ChargeDuration {
            get {
                return chargeDuration * GunCooldownMulti;
            }
        }

        /// <summary>
        /// Player and equipped-gun cooldown multipliers combined, floored at minCooldownMulti; e.g.
        /// a product of 0.2 becomes 0.3, so charge time never drops below that fraction of
        /// chargeDuration.
        /// </summary>
        float GunCooldownMulti {
            get {
                return Mathf.Max(minCooldownMulti, PlayingManager.Inst.Player.Gun.CooldownMulti * PlayerStatus.Current.EquipedGun.cooldownMulti);
            }
        }

        void Awake() {
            particles = chargeEffect.GetComponentsInChildren<ParticleSystem>(true);
        }
        void Update() {
            if(isCharging) {
                tmpTime += Time.deltaTime;

                if(!charged && tmpTime >= chargeDelay) {
                    if(!chargeAudio.isPlaying) {
                        chargeAudio.Play();
                        chargeEffect.gameObject.SetActive(true);
                    }
                }

                if(!charged && tmpTime >= ChargeDuration) {
                    charged = true;
                    chargeAudio.Stop();
                    SoundManager.Inst.PlaySEForce(chargeEndClip);
                }
            }
        }

        public override void Shot() {
            // Lerp clamps its parameter, so charging past ChargeDuration keeps degreeMin; a half
            // charge gives the midpoint of the two angles.
            maxRandomDegree = Mathf.Lerp(degreeMax, degreeMin, tmpTime / ChargeDuration);
            base.Shot();
        }

        public override void OnButtonPressing() {
            if(!isCharging) {
                isCharging = true;
                tmpTime = 0f;

                foreach(var particle in particles) {
                    ParticleSystem.MainModule main = particle.main;
                    // Speed is the inverse of the part of chargeDuration after the delay, times
                    // the inverse cooldown multiplier, assigned fresh on each press; e.g. duration
                    // 2 and delay 0.5 give scale 0.75 and speed 1.333 at multiplier 1.
                    float scale = (chargeDuration - chargeDelay) / chargeDuration;
                    main.simulationSpeed = (1f / scale) * (1f / GunCooldownMulti);
                }
            }
        }

        public override void OnShotExit() {
            base.OnShotExit();
            chargeEffect.gameObject.SetActive(false);
            chargeAudio.Stop();
            tmpTime = 0f;
            isCharging = false;
            charged = false;
        }
    }
}
