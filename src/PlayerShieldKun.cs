/*
 * A player shield target whose collider pivot spins about Y at speed degrees per second and which
 * flashes when damaged. OnDamage plays the hit effect and starts the emission rising. Update then
 * raises it to emissionPower, lowers it back to 1 and stops writing it to the material.
 */
using UnityEngine;

namespace Alvimex
{
    public class PlayerShieldKun : TargetBase
    {
        public Transform main;
        [SerializeField] private Transform colRotator = default;
        [SerializeField] private float speed = default;
        [SerializeField] private EffectDefine hitEffect = default;
        [SerializeField] private MeshRenderer mr = default;
        [SerializeField] private float emissionPower = default;
        [SerializeField] private float emissionSpeed = default;

        private int emissionDir = default;
        /// <summary>
        /// Starts at 0, so the first flash rises from 0 rather than from 1.
        /// </summary>
        private float currentEmissionPower = default;

        protected override void Update()
        {
            colRotator.AddEulerAnglesY(speed * Time.deltaTime);

            // 発光値減衰
            if (emissionDir == 0)
            {
                return;
            }
            else if (emissionDir == 1)
            {
                currentEmissionPower += emissionSpeed * Time.deltaTime;
                if (currentEmissionPower >= emissionPower)
                {
                    emissionDir = -1;
                }
            }
            else if (emissionDir == -1)
            {
                currentEmissionPower -= emissionSpeed * Time.deltaTime;

                // For example, emissionPower 3 and emissionSpeed 10 take about 0.2 s to rise from
                // 1 and 0.2 s to fall back.
                if (currentEmissionPower <= 1)
                {
                    emissionDir = 0;
                    currentEmissionPower = 1;
                }
            }

            mr.material.SetFloat(Consts.emissionPowerId, currentEmissionPower);
        }

        protected override void OnDamage(HitInfo hitInfo, int damage)
        {
            base.OnDamage(hitInfo, damage);
            hitEffect.Play(hitInfo.pos, hitInfo.normal);

            // 発光値増加
            emissionDir = 1;
        }
    }
}
