/*
 * In bullet-velocity-up mode, a flak bullet multiplies its bulletSpeed by bulletSpeedMulti and
 * shows the strong particle instead of the normal one, all before base.Shot is called; for
 * example, speed 20 with the default 4 becomes 80.
 */
using UnityEngine;

namespace Alvimex
{
    public class FlakGunBullet : PlayerGunBullet
    {
        [SerializeField] private float bulletSpeedMulti = 4f;
        [SerializeField] private GameObject normalParticle = default;
        [SerializeField] private GameObject strongParticle = default;

        public override void Shot(Vector3 rayOffset)
        {
            if (SkillImpl.IsBulletVelocityUpMode())
            {
                bulletSpeed *= bulletSpeedMulti;
                normalParticle.SetActive(false);
                strongParticle.SetActive(true);
            }
            else
            {
                normalParticle.SetActive(true);
                strongParticle.SetActive(false);
            }

            base.Shot(rayOffset);
        }
    }
}
