using UnityEngine;
using PathologicalGames;

namespace Alvimex
{
    /// <summary>
    /// 弾を一定の角度に分裂させる
    /// </summary>
    public class BulletSpliter : MonoBehaviour
    {
        /// <summary>
        /// 召喚する弾のプレハブ
        /// </summary>
        [SerializeField] private Transform bulletPrefab;
        /// <summary>
        /// 召喚する弾の数
        /// </summary>
        [SerializeField] private int num;
        /// <summary>
        /// 弾を散らばせる角度
        /// </summary>
        [SerializeField] private int angle;

        [SerializeField] private float bulletSpeed;

        /// <summary>
        /// 弾を発射した瞬間のエフェクト
        /// </summary>
        [SerializeField] private EffectDefine startEffect;
        [SerializeField] private float offset;
        [SerializeField] private bool disableDespawn;

        /// <summary>
        /// 弾を召喚する
        /// </summary>
        private void OnSpawned(SpawnPool pool)
        {
            // A full 360 spread is reset to world forward so the ring does not line up with the
            // aim direction.
            if (angle == 360)
            {
                //真っ直ぐからやると狙ってる感が出て避けにくい
                transform.forward = Vector3.forward;
            }

            var forward = transform.forward;
            forward.y = 0f;

            var pos = Utils.GetCameraPoint(transform.position, Consts.defaultYPlane);

            if (startEffect != null)
            {
                startEffect.Play(pos, forward);
            }

            // Bullets are spread evenly from -angle/2 to +angle/2. With num 5 and angle 90, they
            // sit at -45, -22.5, 0, 22.5 and 45. When num is 1, the single bullet goes straight.
            var startAngle = num > 1 ? -angle / 2f : 0f;
            var anglePerBullet = num > 1 ? angle / (float)(num - 1) : 0f;
            for (int i = 0; i < num; i++)
            {
                var obj = Pool.EnemyAttacks.Spawn(bulletPrefab, pos, Quaternion.LookRotation(forward));
                var addAngle = startAngle + i * anglePerBullet;
                obj.AddEulerAnglesY(addAngle);
                var bullet = obj.GetComponent<EnemyProjectile>();
                // Speed is set before Shot, because Shot scales bulletSpeed by the player's
                // multiplier.
                bullet.bulletSpeed = bulletSpeed;
                bullet.transform.position += bullet.transform.forward * offset;
                bullet.Shot();
            }

            // With disableDespawn set, the splitter stays alive after firing.
            if(!disableDespawn)
            {
                pool.Despawn(transform);
            }
        }
    }
}
