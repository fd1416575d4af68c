/*
 * A continuous fire area that chooses its off-wait, cooldown and visible effect each time it
 * spawns: the speed variants in bullet-velocity-up mode and the normal ones otherwise.
 */
using UnityEngine;

namespace Alvimex
{
    public class FireBallFire : ContinuousDamageArea
    {
        [SerializeField] private float speedColOffDuration = default;
        [SerializeField] private float normalCoolDown = default;
        [SerializeField] private float speedCoolDown = default;
        [SerializeField] private GameObject normalEffect = default;
        [SerializeField] private GameObject speedEffect = default;
        private WaitForSeconds normalWait;
        private WaitForSeconds speedWait;

        protected override void Awake()
        {
            base.Awake();

            // base.Awake runs first, so the offWait it leaves is kept here as the normal wait
            // before OnSpawned can replace it.
            normalWait = offWait;
            speedWait = new WaitForSeconds(speedColOffDuration);
        }

        protected override void OnSpawned(PathologicalGames.SpawnPool pool)
        {
            if (SkillImpl.IsBulletVelocityUpMode())
            {
                offWait = speedWait;
                cooldown = speedCoolDown;
                normalEffect.SetActive(false);
                speedEffect.SetActive(true);
            }
            else
            {
                offWait = normalWait;
                cooldown = normalCoolDown;
                normalEffect.SetActive(true);
                speedEffect.SetActive(false);
            }

            // The choice is made before base.OnSpawned so the chosen values are already in place
            // when that call runs.
            base.OnSpawned(pool);
        }
    }
}
