/*
 * Holds the shared behaviour of melee enemies. MoveEnter sets up level-scaled chasing, and
 * CanSwing gates attacks. A "Melee" Spine event plays the swing sound and spawns a hitbox that is
 * linked back to this enemy for damage source and parry. When that hitbox is parried, OnParry
 * knocks the enemy back and sends it to Stun, which subclasses must provide.
 */
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// 近接武器ロボコ
    /// </summary>
    public class MeleeRoboko : Roboko , IParriable
    {
        [HeaderAttribute("Melee")]
        [SerializeField] protected float moveSpeed = 4;
        [SerializeField] protected Sprite blowSprite;
        [SerializeField] protected Transform handPoint;
        [SerializeField] protected float attackMoveSpeed;
        [SerializeField] protected float swindDistance = 2f;
        [SerializeField] protected float meleeCooldown;
        [SerializeField] protected float meleeScale;
        [SerializeField] protected AudioClip swingClip;
        [SerializeField] protected Transform meleePrefab;
        [SerializeField] protected float[] speedMultis;

        /// <summary>
        /// The hitbox from the most recent Melee call. Subclasses clear it when the swing state
        /// ends.
        /// </summary>
        protected EnemyMeleeArea meleeArea;

        /// <summary>
        /// Expects dir4AnimStr to be set by the caller first. The final OnChangeDirZ(0) starts that
        /// loop at the level's time scale.
        /// </summary>
        protected void MoveEnter()
        {
            PathFindType = PathFindTypes.CurrentPos;
            CharacterMovement.MovementSpeed = moveSpeed * speedMultis[(int)level];
            dir4AnimTimeScale = speedMultis[(int)level];
            FacingMode = FacingMode.MoveDir;
            IsMoveToPlayer = true;
            OnChangeDirZ(0);
        }

        protected void Melee(Transform meleePrefab, float scale)
        {
            var dir = Vector3.right * GetDir();
            // The hitbox is spawned at the default Y plane above the enemy, facing +x or -x, and
            // parented to the enemy so it moves with it.
            var melee = Pool.EnemyAttacks.Spawn(meleePrefab, transform.position + Vector3.up * Consts.defaultYPlane, Quaternion.LookRotation(dir, Vector3.up), transform);
            // Only x and z are scaled, so the reach and width grow while the height stays at 1.
            melee.localScale = new Vector3(scale, 1, scale);
            meleeArea = melee.GetComponent<EnemyMeleeArea>();
            meleeArea.SourceTargetBase = this;
            melee.GetComponent<Parriable>().iPariable = this;
        }

        protected bool CanSwing()
        {
            // All three must hold: the time in the current state has reached meleeCooldown, the
            // target is closer than swindDistance, and the sensor ray hits.
            return fsm.tmpTime >= meleeCooldown && sensor.Distance < swindDistance && sensor.RayHitted;
        }

        protected void Blow()
        {
            var p = Instantiate(blowObjectPrefab, handPoint.position, Quaternion.identity, transform.parent);
            p.torque = 200;
            p.Blow(blowSprite, GetDamageDir(), 1);
        }

        protected virtual void Parried(Vector3 dir)
        {
            // A parry landing after death is ignored, so a dead enemy is not pushed into Stun.
            if (IsDead()) return;

            Controller.Impact(dir, 20);
            fsm.ChangeState(EnemyStates.Stun);
        }

        protected override void OnEvent(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            base.OnEvent(trackEntry, e);

            if (e.Data.Name == "Melee")
            {
                SoundManager.Inst.PlaySE(swingClip);
                Melee(meleePrefab, meleeScale);
            }
        }

        public void OnParry(Vector3 dir)
        {
            Parried(dir);
        }
    }
}
