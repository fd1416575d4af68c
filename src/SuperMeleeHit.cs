/*
 * On spawn, throws bulletNum enemy bullets from its position along arcs that land evenly around a
 * circle of the given radius. Each bullet gets a landing circle from the effects pool.
 */
using UnityEngine;
using PathologicalGames;

namespace Alvimex
{
    /// <summary>
    /// 周囲に放物線で弾をばら撒く攻撃
    /// </summary>
    public class SuperMeleeHit : MonoBehaviour
    {
        /// <summary>
        /// 召喚する弾のプレハブ
        /// </summary>
        [SerializeField] private Transform bulletPrefab;
        /// <summary>
        /// 着弾地点に出す予測円のプレハブ
        /// </summary>
        [SerializeField] private Transform circleRegionPrefab;
        /// <summary>
        /// 召喚する弾の数
        /// </summary>
        [SerializeField] private int bulletNum;
        /// <summary>
        /// 着弾地点までの半径
        /// </summary>
        [SerializeField] private float radius;
        /// <summary>
        /// 投げる角度
        /// </summary>
        [SerializeField] private float angle;

        /// <summary>
        /// 円状に弾を召喚する
        /// </summary>
        protected void OnSpawned(SpawnPool pool)
        {
            var dir = Vector3.forward;
            for (int i = 0; i < bulletNum; i++)
            {
                var targetPos = transform.position + dir * radius;
                SpawnBullet(targetPos);
                // The step is 360/bulletNum degrees starting from world forward; e.g. 6 bullets
                // land every 60 degrees.
                dir = Quaternion.Euler(0f, 360f / bulletNum, 0f) * dir;
            }
        }

        /// <summary>
        /// 指定地点に向けて弾を投げる
        /// </summary>
        /// <param name="pos">着弾地点</param>
        private void SpawnBullet(Vector3 pos)
        {
            var obj = Pool.EnemyAttacks.Spawn(bulletPrefab, transform.position, Quaternion.identity);
            var bullet = obj.GetComponent<EnemyProjectile>();
            var region = Pool.Effects.Spawn(circleRegionPrefab, pos, Quaternion.identity);
            // CircleRegion is set before Shot because Shot scales the circle to the bullet's hit
            // radius.
            bullet.CircleRegion = region;
            bullet.Shot();
            var gravity = obj.GetComponent<GravityScale>();
            // This runs after Shot and replaces its velocity with an arc at the fixed launch
            // angle, using world gravity scaled by the bullet's GravityScale.
            bullet.Velocity = Utils.GetParabolaVelocityAngleFix(obj.transform.position, pos, angle, Physics.gravity.y * gravity.gravityScale);
        }
    }
}
