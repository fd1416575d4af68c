/*
 * Base for pooled damage dealers. OnSpawned resets the per-spawn state, and Update counts lifetime
 * and calls DurationOver once despawnDuration is reached. Subclasses record struck objects in
 * hittedGameObjects, which OnDisable empties so a reused instance starts with no hits. Damage is
 * baseDamage times DamageMulti, rounded up with a small tolerance.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

namespace Alvimex
{
    public abstract class DamageSource : MonoBehaviour
    {
        public int hitForce;

        public int baseDamage = 1;
        public float DamageMulti { get; set; } = 1f;
        public HitEffectSet effectSet;
        public DamageSourceFlags damageSourceFlag;

        [SerializeField]
        protected float despawnDuration = -1;

        protected Vector3 initPosition;
        protected float existTime = 0f;
        protected SpawnPool pool;
        /// <summary>
        /// Set in OnDespawned; Despawn checks it so that calls made after despawning do nothing.
        /// </summary>
        protected bool despawned;

        public TargetBase SourceTargetBase { get; set; }
        public bool IsCritical { get; set; }
        public bool IsDamageBlink { get; set; }

        protected Dictionary<GameObject, bool> hittedGameObjects = new Dictionary<GameObject, bool>();

        protected virtual void Awake()
        {
        }

        protected virtual void OnSpawned(SpawnPool pool)
        {
            this.pool = pool;
            initPosition = transform.position;
            existTime = 0;
            // Reset here because subclasses such as DamageArea change it while active.
            DamageMulti = 1f;
            IsCritical = IsDamageBlink = false;
            despawned = false;
        }

        protected virtual void Update()
        {
            if (despawnDuration > 0f)
            {
                if (existTime >= despawnDuration)
                {
                    // Returns before adding time, so DurationOver runs again on each later frame
                    // until the object is despawned.
                    DurationOver();
                    return;
                }
            }

            existTime += Time.deltaTime;
        }

        protected bool IsAlreadyHit(GameObject ob)
        {
            return hittedGameObjects.ContainsKey(ob);
        }

        protected virtual void DurationOver()
        {
            Despawn();
        }

        public virtual void Despawn()
        {
            if (despawned)
            {
                return;
            }

            pool.Despawn(transform);
        }

        private void OnDespawned()
        {
            despawned = true;
        }

        public virtual Vector3 GetDirection() => Vector3.zero;

        /// <summary>
        /// Example: baseDamage 3 and DamageMulti 1.5 give 4.5, rounded up to 5, while 4.004 becomes
        /// 4 through the tolerance in CeilToInt.
        /// </summary>
        public virtual int GetDamage() => Utils.CeilToInt(baseDamage * DamageMulti);

        protected virtual void OnDisable()
        {
            hittedGameObjects.Clear();
        }

        public virtual bool IsNoHitStop()
        {
            return damageSourceFlag.HasFlag(DamageSourceFlags.NoHitStop);
        }

        public virtual bool NeedPlatformSound()
        {
            return true;
        }
    }
}
