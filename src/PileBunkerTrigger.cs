/*
 * Spawns a damage area at the gun, passing the gun's transform too, copies the damage stats onto
 * it and starts it with ManualPlay.
 */
using UnityEngine;

namespace Alvimex {
    public class PileBunkerTrigger : GunTrigger {
        [SerializeField]
        Transform gunBulletPrefab;

        public override void Shot() {
            DamageArea damageArea = Pool.PlayerAttacks.Spawn(gunBulletPrefab,
                                                             transform.position, transform.rotation, transform).GetComponent<DamageArea>();

            SetDamageSource(damageArea);

            damageArea.ManualPlay();
        }
    }
}
