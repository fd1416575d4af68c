/*
 * A damageable object that lives in a PathologicalGames SpawnPool. Each spawn resets its HP and
 * collision, it can be made immune to ground traps, and on death it plays a death effect and
 * returns to its pool.
 */
using PathologicalGames;
using UnityEngine;

namespace Alvimex
{
    public class TargetObject : TargetBase
    {
        [SerializeField] protected bool disabledGroundTrap;
        [SerializeField] protected EffectDefine deadEffect;
        protected SpawnPool pool;
        protected Player    player;

        protected override void Awake()
        {
            base.Awake();
            // The player reference is cached once, so PlayingManager must already have a Player
            // when this object wakes.
            player = PlayingManager.Inst.Player;
        }

        /// <summary>
        /// The pool calls this on every spawn, so reused instances come back collidable and at full
        /// HP.
        /// </summary>
        protected virtual void OnSpawned(PathologicalGames.SpawnPool pool)
        {
            this.pool = pool;
            ToggleHitter(true);
            Hp = maxHp;
        }
        
        protected override int CalcDamage(HitInfo hitInfo)
        {
            if (disabledGroundTrap && HasDamageSourceFlag(DamageSourceFlags.GroundTrap))
            {
                // Zero damage sends the hit down the base no-damage path, which plays nothing for
                // ground-trap hits.
                return 0;
            }
            return base.CalcDamage(hitInfo);
        }

        protected override void OnDamage(HitInfo hitInfo, int damage)
        {
            base.OnDamage(hitInfo, damage);

            if (CharacterEffect != null)
            {
                CharacterEffect.DamageOrangeFlash();
            }

            DamageShake(hitInfo.source.hitForce);
        }

        protected override void OnDead()
        {
            base.OnDead();
            deadEffect?.Play(transform.position, Vector3.forward, 1f, 1f);

            // Despawning only happens for pooled, active instances. Objects placed directly in the
            // scene stay where they are.
            if (pool != null && gameObject.activeSelf)
            {
                pool.Despawn(transform);
            }
        }
    }
}
