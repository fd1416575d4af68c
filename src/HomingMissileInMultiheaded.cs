/*
 * A homing missile from a multiheaded spawner that tells its Spawner when it dies to knife damage;
 * Spawner must be assigned before such a death.
 */
using UnityEngine;

namespace Alvimex
{
    public class HomingMissileInMultiheaded : HomingMissile
    {
        public MultiheadedMissileSpawner Spawner { get; set; }
        public DesignatedHoming Homing { get; private set; }
        protected override void Awake()
        {
            base.Awake();
            Homing = GetComponent<DesignatedHoming>();
        }
        protected override void OnDead()
        {
            base.OnDead();
            if (HasDamageSourceFlag(DamageSourceFlags.Knife))
            {
                Spawner.OnMeleeKilled();
            }
        }
    }
}
