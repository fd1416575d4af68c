/*
 * A projectile aimed at one enemy. Shot(enemy) launches it at upSpeed with homing cleared. Once
 * existTime reaches homingStartTime, Update switches once to chasing the enemy at homingSpeed. If
 * the enemy is dead or no longer collidable, it instead flies in a straight line toward the
 * enemy's center with no homing.
 */
using UnityEngine;

namespace Alvimex
{
    public class EnemyKillBullet : PlayerProjectile
    {
        [SerializeField] private float upSpeed = default;
        [SerializeField] private float homingSpeed = default;
        [SerializeField] private float homingStartTime = 0.5f;
        private DesignatedHoming homing = default;
        private Enemy enemy;
        private bool isHomingStart = false;

        protected override void Awake()
        {
            base.Awake();

            homing = GetComponent<DesignatedHoming>();
        }

        public void Shot(Enemy enemy)
        {
            bulletSpeed = upSpeed;
            Shot();
            this.enemy = enemy;

            isHomingStart = false;
            homing.SetTarget(null);
        }

        protected override void Update()
        {
            base.Update();

            if (!isHomingStart && existTime >= homingStartTime)
            {
                // Setting this first makes the switch happen only once per shot.
                isHomingStart = true;

                // 当たり判定無効か、倒されているならターゲットを捨てる
                if (enemy.IsDead() || !enemy.IsEnableDetectCollision())
                {
                    this.Velocity = (enemy.center.transform.position - transform.position).normalized * homingSpeed;
                }
                else
                {
                    homing.SetTarget(enemy, homingSpeed);
                }
            }
        }
    }
}
