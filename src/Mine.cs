/*
 * Pooled, destructible mine. Once it lands with surface in forMineMask beneath it, it stops
 * moving, plays a sound and stops its bullet's movement and ray. On death it plays its bullet's
 * damage area and returns to the pool. An enemy-layer collider entering its trigger calls Kill.
 */
using PathologicalGames;
using UnityEngine;

namespace Alvimex
{
    public class Mine : TargetObject
    {
        [SerializeField] private AudioClip setClip;
        [SerializeField] private BoxCollider col;
        [SerializeField] private MineGunBullet bullet;

        private bool isSet;

        protected override void Update()
        {
            base.Update();
            // Falling below y = −0.5 returns it to the pool.
            if (transform.position.y < -0.5f)
            {
                Despawn();
            }
        }

        protected override void OnSpawned(SpawnPool pool)
        {
            base.OnSpawned(pool);
            isSet = false;
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (isSet)
            {
                return;
            }

            // Sweeps a thin box, half the collider's width, down 0.5 units from 0.2 above the
            // pivot. Contacts with no surface in the mask below it leave the mine moving.
            if (Physics.BoxCast(transform.position + Vector3.up * 0.2f, new Vector3(col.size.x / 2f, 0.1f, 0.1f), 
                Vector3.down, Quaternion.identity, 0.5f, LayerMasks.forMineMask))
            {
                // isSet stops later collisions from re-running this until the next spawn resets
                // it.
                isSet = true;
                rigidbody3d.velocity = Vector3.zero;
                SoundManager.Inst.PlaySE(setClip);
                bullet.DisableMoveAndRay();
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            int layer = other.gameObject.layer;
            if (layer == LayerMasks.enemyLayer || layer == LayerMasks.enemyHittableLayer)
            {
                Kill();
            }
        }

        protected override int CalcDamage(HitInfo hitInfo)
        {
            // Only hits flagged MineBrakable can damage it; all other hits deal 0.
            if (!hitInfo.HasDamageFlag(DamageSourceFlags.MineBrakable))
            {
                return 0;
            }

            return base.CalcDamage(hitInfo);
        }

        /// <summary>
        /// Overridden empty so zero-damage hits cause no base reaction.
        /// </summary>
        protected override void OnNoDamage(HitInfo hitInfo)
        {
        }

        protected override void OnDead()
        {
            bullet.PlayDamageArea();
            Despawn();
        }

        private void Despawn()
        {
            // The check skips despawning when there is no pool or the object is already inactive,
            // such as falling below the limit after OnDead already despawned it.
            if (pool != null && gameObject.activeSelf)
            {
                pool.Despawn(transform);
            }
        }
    }
}
