/*
 * Spawns a plain player bullet at the muzzle and applies the trigger's bullet settings. It fires
 * the bullet along the muzzle rotation with the ray offset, with no spread.
 */
using UnityEngine;

namespace Alvimex
{
    public class GhostGunTrigger : GunTrigger
    {
        [SerializeField] private Transform gunBulletPrefab;

        public override void Shot()
        {
            PlayerGunBullet gunBullet = Pool.PlayerAttacks.Spawn(gunBulletPrefab, transform.position, transform.rotation).GetComponent<PlayerGunBullet>();
            SetPlayerBullet(gunBullet);
            gunBullet.Shot(RayOffset);
        }
    }
}
