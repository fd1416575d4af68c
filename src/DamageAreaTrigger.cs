/*
 * Spawns a damage area from the player attack pool at the muzzle instead of a bullet. It gives the
 * area this trigger's damage source settings and plays it at once.
 */
using UnityEngine;

namespace Alvimex
{
    public class DamageAreaTrigger : GunTrigger
    {
        [SerializeField] private Transform gunBulletPrefab;

        public override void Shot()
        {
            DamageArea area = Pool.PlayerAttacks.Spawn(gunBulletPrefab, transform.position, transform.rotation).GetComponent<DamageArea>();
            SetDamageSource(area);
            area.ManualPlay();
        }
    }
}
