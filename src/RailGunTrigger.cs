/*
 * Charge-shot gun: holding the button starts a timer and charge effects, Update plays a sound once
 * ChargeDuration is reached, and Shot scales one bullet's damage, speed, size, sound and camera
 * shake by the charge rate. A full charge also makes the bullet penetrate, break objects and
 * cancel shields and reflection, and shows its "Sub" child. OnShotExit hides the effects and
 * resets the charge.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex {
    public class RailGunTrigger : GunTrigger {
        [SerializeField]
        float minCooldownMulti = 0.3f;
        [SerializeField]
        Transform gunBulletPrefab;
        [SerializeField]
        float chargeDuration;
        [SerializeField]
        AnimationCurve damageCurve;
        [SerializeField]
        AudioClip shotMaxClip;
        [SerializeField]
        AudioClip maxClip;
        [SerializeField]
        ParticleSystem chargeEffect;
        [SerializeField]
        AudioSource chargeAudio;

        /// <summary>
        /// Authored simulation speed of each charge particle system, recorded in Awake so rescaling
        /// always divides the original speed, not an already scaled one.
        /// </summary>
        Dictionary<ParticleSystem, float> speedDict = new Dictionary<ParticleSystem, float>(16);
        /// <summary>
        /// Last multiplier applied to the particles; starting at 1 means nothing is rescaled until
        /// the multiplier differs from 1.
        /// </summary>
        float tmpCooldownMulti = 1f;
        ParticleSystem[] particles;
        float tmpTime;
        bool isCharging;
        bool charged;

        float ChargeDuration {
            get {
                return chargeDuration * GunCooldownMulti;
            }
        }

        /// <summary>
        /// Floored at minCooldownMulti the same way, so ChargeDuration shrinks to at most that
        /// fraction of chargeDuration.
        /// </summary>
        float GunCooldownMulti {
            get {
                return Mathf.Max(minCooldownMulti, PlayingManager.Inst.Player.Gun.CooldownMulti * PlayerStatus.Current.EquipedGun.cooldownMulti);
            }
        }


        protected void Awake() {
            particles = chargeEffect.GetComponentsInChildren<ParticleSystem>(true);
            foreach(var p in particles) {
                speedDict.Add(p, p.main.simulationSpeed);
            }
        }
        void Update() {
            if(isCharging) {
                tmpTime += Time.deltaTime;

                if(!charged && tmpTime >= ChargeDuration) {
                    charged = true;
                    SoundManager.Inst.PlaySEForce(maxClip);
                }
            }
        }

        public override void Shot() {
            PlayerGunBullet pb = Pool.PlayerAttacks.Spawn(gunBulletPrefab,
                                                          transform.position, transform.rotation).GetComponent<PlayerGunBullet>();
            SetPlayerBullet(pb);

            // The rate is not clamped and can pass 1; damageCurve then answers by its own wrap
            // settings, while the Lerp calls below clamp. At rate 0.5: speed ×0.6, scale 1.125,
            // volume 0.5.
            float chargeRate = tmpTime / ChargeDuration;
            bool isMaxCharge = tmpTime >= ChargeDuration;

            // チャージ率から弾にかけるダメージ倍率を求める
            var detail = damageCurve.Evaluate(chargeRate);

            pb.DamageMulti *= detail;
            // Overwrites the level outright: enemy penetration with PenetrateEnabled or a full
            // charge, otherwise 0.
            pb.penetratedLevel = (PenetrateEnabled || isMaxCharge) ? PenetrateLevels.EnemyPenetrate : 0;
            pb.isBrakePenetrate = isMaxCharge;
            pb.bulletSpeed *= Mathf.Lerp(0.2f, 1f, chargeRate);

            if(isMaxCharge) {
                SoundManager.Inst.PlaySE(shotMaxClip);
                CameraManager.Inst.GunShake(ShakeType.High);
                pb.damageSourceFlag |= DamageSourceFlags.BrakeObject;
                pb.damageSourceFlag |= DamageSourceFlags.ShieldAndReflectCancel;
            } else {
                SoundManager.Inst.PlaySE(shotMaxClip, Mathf.Lerp(0.25f, 0.75f, chargeRate));
                // Half charge or less shakes Middle and more shakes Low; clearing both flags also
                // removes the ShieldAndReflectCancel that SetPlayerBullet adds when
                // PenetrateEnabled is on.
                CameraManager.Inst.GunShake(chargeRate <= 0.5f ? ShakeType.Middle : ShakeType.Low);
                pb.damageSourceFlag &= ~DamageSourceFlags.BrakeObject;
                pb.damageSourceFlag &= ~DamageSourceFlags.ShieldAndReflectCancel;
            }

            pb.transform.localScale = Vector3.one * Mathf.Lerp(0.25f, 2f, chargeRate);
            pb.transform.Find("Sub").gameObject.SetActive(isMaxCharge);

            pb.Shot(RayOffset);
        }

        public override void OnButtonPressing() {
            if(!isCharging) {
                isCharging = true;
                chargeEffect.gameObject.SetActive(true);
                chargeAudio.Play();
                tmpTime = 0f;

                // Particle speeds are rewritten only when the multiplier changed since the last
                // charge; e.g. a multiplier of 0.5 doubles each authored speed.
                if(tmpCooldownMulti != GunCooldownMulti) {
                    tmpCooldownMulti = GunCooldownMulti;
                    foreach(var particle in particles) {
                        ParticleSystem.MainModule main = particle.main;
                        main.simulationSpeed = speedDict[particle] / tmpCooldownMulti;
                    }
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
