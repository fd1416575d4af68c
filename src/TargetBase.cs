using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// Base for anything that can be hit and damaged. It holds HP, an invincibility timer, optional
    /// physics and character components found on the same object, and the last hit received.
    /// ProcessHit runs a fixed sequence that subclasses hook into: OnHit, then CalcDamage, then
    /// either OnNoDamage or ApplyHp plus ApplyDamageReaction plus OnDamage, and finally OnDead once
    /// HP reaches zero. Layer and collision toggling let a dead target stop taking hits.
    /// </summary>
    public abstract class TargetBase : MonoBehaviour
    {
        /// <summary>
        /// This is set on every call to ProcessHit, even when the hit is ignored, and feeds
        /// GetDamageDir and the flag checks.
        /// </summary>
        public HitInfo LastHitInfo { get; protected set; }
        public  Transform     center;
        public  int           maxHp = 1;
        public  GuardLevels   guardLevel = GuardLevels.Enemy;
        [SerializeField] public AttackHitter mainAttackHitter;
        
        public int Hp { get; protected set; } = 1;

        protected float     invincibleTimer;
        protected Rigidbody rigidbody3d;
        protected int defaultLayer;

        public KdCharacter Character { get; protected set; }
        public TopDownController3D Controller { get; protected set; }
        public SpineCharacterEffect CharacterEffect { get; private set; }
        public CharacterController CharacterController { get; private set; }

        public  bool IsIgnoreBitkunTarget { get; protected set; }

        protected virtual void Awake()
        {
            // HP starts at maxHp, and the original layer is stored so ToggleHitter can restore it.
            Hp = maxHp;
            defaultLayer = gameObject.layer;
            if (center == null)
            {
                // Without an explicit center, the object's own transform is used.
                center = transform;
            }
            TryGetComponent<Rigidbody>(out rigidbody3d);

            if (TryGetComponent<TopDownController3D>(out var controller))
            {
                Controller = controller;
            }

            if (TryGetComponent<KdCharacter>(out var character))
            {
                Character = character;
            }

            if (TryGetComponent<CharacterController>(out var con))
            {
                CharacterController = con;
            }

            if (Character != null && Character.CharacterModel != null)
            {
                CharacterEffect = Character.CharacterModel.GetComponent<SpineCharacterEffect>();
            }
        }
        
        protected virtual void Update()
        {
            // The timer counts down in seconds, and IsInvincible stays true while it is above
            // zero.
            if (invincibleTimer > 0f)
            {
                invincibleTimer -= Time.deltaTime;
            }
        }
        
        public virtual void ProcessHit(HitInfo hitInfo)
        {
            LastHitInfo = hitInfo;
            // A dead or invincible target ignores the hit completely, and no hooks run.
            if (IsDead() || IsInvincible())
            {
                return;
            }
            OnHit(hitInfo);
 
            var damage = CalcDamage(hitInfo);
            // Zero damage, or a subclass-enabled no-damage state, plays the no-damage feedback and
            // leaves HP unchanged.
            if (IsEnableNoDamage() || damage == 0)
            {
                OnNoDamage(hitInfo);
            }
            else
            {
                ApplyHp(-damage);
                ApplyDamageReaction(damage);
                OnDamage(hitInfo, damage);
            }

            // Death is checked after the damage path, so OnDead runs on the hit that drops HP to
            // zero.
            if (IsDead())
            {
                OnDead();
            }
        }

        protected virtual void OnHit(HitInfo hitInfo)
        {
        }

        protected virtual bool IsEnableNoDamage()
        {
            return false;
        }

        protected virtual int CalcDamage(HitInfo hitInfo)
        {
            // A hit without a source deals a flat 1.
            if (hitInfo == null || hitInfo.source == null)
            {
                return 1;
            }
            return hitInfo.source.GetDamage();
        }

        public virtual void Kill()
        {
            // Kill on an already dead target does nothing, so OnDead is not repeated.
            if (IsDead())
            {
                return;
            }
            Hp = 0;
            OnDead();
        }
        
        public virtual void ApplyHp(int plus)
        {
            // Once dead, HP changes are ignored, so healing cannot revive a target.
            if (IsDead())
            {
                return;
            }
            // HP is kept within 0 to maxHp, e.g. HP 3 of 5 with -5 becomes 0, and with +4 becomes
            // 5.
            Hp = Mathf.Clamp(Hp + plus, 0, maxHp);
        }

        protected virtual void OnDead()
        {
        }

        protected virtual void OnDamage(HitInfo hitInfo, int damage)
        {
            if (hitInfo == null || hitInfo.source == null)
            {
                return;
            }
            var effectSet = hitInfo.source.effectSet;
            if (effectSet.normalEffect != null)
            {
                effectSet.normalEffect.Play(hitInfo.pos, hitInfo.normal, 1f, 1f);
            }
        }

        protected virtual void OnNoDamage(HitInfo hitInfo)
        {
            if (hitInfo == null || hitInfo.source == null || hitInfo.HasDamageFlag(DamageSourceFlags.GroundTrap))
            {
                return;
            }
            // 例外処理でダメージ食らわないやつは Muteで音
            var effectSet = hitInfo.source.effectSet;
            if (effectSet.normalEffect != null)
            {
                // The normal effect plays muted when a platform effect exists, and the mute flag
                // is reset right after playing.
                if (effectSet.platformEffect.effect != null)
                {
                    effectSet.normalEffect.IsMute = true;
                }

                effectSet.normalEffect.Play(hitInfo.pos, hitInfo.normal, 1f, 1f);
                effectSet.normalEffect.IsMute = false;
            }
        }

        public virtual bool IsDead()
        {
            return Hp <= 0;
        }
        
        protected void DamageShake(float force)
        {
            if (Character == null || Character.CharacterModel == null)
            {
                return;
            }
            Character.Shake(force);
        }

        protected virtual void ApplyDamageReaction(int damage)
        {
        }

        public virtual void ToggleHitter(bool toggle)
        {
            // This dereferences rigidbody3d, so it needs a Rigidbody on the object. Disabling
            // moves the object to the dead-enemy layer.
            rigidbody3d.detectCollisions = toggle;
            if (toggle)
            {
                gameObject.layer = defaultLayer;
            }
            else
            {
                gameObject.layer = LayerMasks.deadEnemyLayer;
            }
        }

        public bool IsEnableDetectCollision()
        {
            return rigidbody3d != null && rigidbody3d.detectCollisions;
        }

        public virtual bool IsInvincible()
        {
            return invincibleTimer > 0f;
        }

        public virtual void SetForceInvincible(bool toggle){}

        public virtual void Move(Vector3 pos)
        {
            // Unity's CharacterController keeps its own position, so it is disabled while the
            // transform is set directly and re-enabled afterwards.
            CharacterController.enabled = false;
            transform.position = pos;
            CharacterController.enabled = true;
        }

        public virtual Vector3 GetVelocity()
        {
            // The controller's velocity wins over the rigidbody's, and the vertical part is
            // dropped.
            Vector3 velocity = Vector3.zero;
            if (Controller != null)
            {
                velocity = Controller.Velocity;
            }
            else if(rigidbody3d != null)
            {
                velocity = rigidbody3d.velocity;
            }
            velocity.y = 0f;
            return velocity;
        }

        public Vector3 GetDamageDir()
        {
            // The direction points away from the hit surface, flattened to the ground plane. It
            // defaults to +X when there has been no hit.
            Vector3 velocity = LastHitInfo != null ? -LastHitInfo.normal : Vector3.right;
            velocity.y = 0f;
            return velocity.normalized;
        }

        public Vector3 GetClosestAttackHitterPoint(Vector3 pos)
        {
            if (mainAttackHitter == null)
            {
                return pos;
            }

            return mainAttackHitter.col.ClosestPoint(pos);
        }

        protected bool HasDamageSourceFlag(DamageSourceFlags flag)
        {
            return LastHitInfo != null &&
                   LastHitInfo.source != null &&
                   LastHitInfo.source.damageSourceFlag.HasFlag(flag);
        }

        protected bool IsNoHitStop()
        {
            return LastHitInfo != null &&
                   LastHitInfo.source != null &&
                   LastHitInfo.source.IsNoHitStop();
        }

        public virtual HitPenetrateType CanPenetrate(PenetrateLevels penetratedLevel)
        {
            // A guard level lower than the penetration level lets the hit pass through. Equal
            // levels do not.
            return (int)guardLevel < (int)penetratedLevel ? HitPenetrateType.Can : HitPenetrateType.Cannot;
        }

        public virtual bool IsIgnoreAim()
        {
            return false;
        }
    }
}
