/*
 * An enemy bullet that, after the base projectile update, adds acceleration along its forward
 * direction to Velocity each frame once existTime reaches accelerationStartTime.
 */
using UnityEngine;

namespace Alvimex
{
    public class AccelerateEnemyBullet : EnemyProjectile
    {
        /// <summary>
        /// 加速を始める時間
        /// </summary>
        [SerializeField] private float accelerationStartTime;
        /// <summary>
        /// 加速度
        /// </summary>
        [SerializeField] private float acceleration;

        protected override void Update()
        {
            base.Update();

            if (existTime >= accelerationStartTime && acceleration != 0f)
            {
                Velocity += transform.forward * acceleration * Time.deltaTime;
            }
        }
    }
}
