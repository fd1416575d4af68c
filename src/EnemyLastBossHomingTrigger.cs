/*
 * Fires two bullets in one frame from shotPoint, aimed 30 degrees either side of world up by
 * rotating about Z, then ends a frame later with no delays, light effect or attack reactions.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class EnemyLastBossHomingTrigger : EnemyGunTrigger
    {
        protected override IEnumerator Shot()
        {
            for (var i = 0; i < 2; i++)
            {
                ShotPosition = shotPoint.position;
                ShotForward = Quaternion.Euler(0, 0, (i == 0 ? 1 : -1) * 30) * Vector3.up;

                PlayMuzzleFlash();

                var bullet = SpawnBullet();
                var p = bullet.GetComponent<EnemyProjectile>();
                p.bulletSpeed = bulletSpeed;
                p.Shot(GetRayOffset());
            }

            yield return null;
        }
    }
}
