/*
 * Pooled sentry that is thrown with an initial velocity. While jumping, its sprite tilts to follow
 * its movement until it touches a platform, and it lands on ground contact. After idleDuration it
 * enters Shot, where the gun trigger fires and the gun turns along a Spine path. When the trigger
 * reports the attack is over, the sentry enters Ready: it pulses its emission and kills itself
 * after readyExplosionDuration, which plays an explosion. The State_Enter and State_Update methods
 * are named after the fsm states, and OnSpawned resets everything for reuse.
 */
using UnityEngine;
using Spine.Unity;
using DG.Tweening;
using PathologicalGames;
using Spine;

namespace Alvimex
{
    public class SentryGun : Enemy, IAttackReaction
    {
        [SerializeField] AudioClip setClip;
        [SerializeField] EnemyMultiGunTrigger gunTrigger;
        [SerializeField] Transform gunDirection;
        [SerializeField] float idleDuration;
        [SerializeField] float gunRotateSpeed;
        [SerializeField] float readyExplosionDuration;
        [SerializeField] float emissionSpeed;
        [SerializeField] float emissionPower;
        [SerializeField] EffectDefine explosionEffect;
        Material targetMaterial;
        PathConstraint pathConstraint;
        Rigidbody rigid;
        Vector3 prePos;
        SpawnPool pool;
        bool isHitPlatform;
        protected override void Awake()
        {
            base.Awake();
            IsDisabledEnemyMark = true;
            rigid = GetComponent<Rigidbody>();
            // The skeleton's first atlas material is copied and overridden for this instance, so
            // the emission pulse changes only this sentry.
            var mat = skAnim.SkeletonDataAsset.atlasAssets[0].PrimaryMaterial;
            targetMaterial = new Material(mat);
            skAnim.CustomMaterialOverride[mat] = targetMaterial;
            // The trigger reports back through OnAttack and OnAttackEnd on this object.
            gunTrigger.attackReaction = this;
        }
        /// <summary>
        /// Start is left empty because OnSpawned does the setup on each pool spawn.
        /// </summary>
        protected override void Start() { }
        public void Init(Vector3 v)
        {
            rigid.velocity = v;
        }
        private void FixedUpdate()
        {
            if (fsm.State == EnemyStates.Jump && !isHitPlatform)
            {
                // The tilt uses only the XY movement since the last physics step, measured from
                // straight down about Z. Moving straight down gives 0; moving along +X gives 90.
                var dir = transform.position - prePos;
                dir.z = 0;
                skAnim.transform.SetLocalEulerAnglesZ(Vector3.SignedAngle(Vector3.down, dir, Vector3.forward));
                prePos = transform.position;
            }
        }
        void Land()
        {
            // Once landed the body is kinematic, so a later ground contact does not land it again.
            if (rigid.isKinematic)
            {
                return;
            }
            // Landing snaps the sentry to height 0 and makes its body kinematic, so physics no
            // longer moves it.
            transform.SetPositionY(0);
            skAnim.AnimationState.SetAnimation(0, "Land", false);
            skAnim.transform.SetLocalEulerAnglesZ(0);
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(setClip);
            rigid.isKinematic = true;
            fsm.ChangeState(EnemyStates.Idle);
        }
        void Idle_Update()
        {
            if (fsm.tmpTime > idleDuration)
            {
                fsm.ChangeState(EnemyStates.Shot);
                gunTrigger.StartShot();
            }
        }
        void Jump_Enter()
        {
        }
        void Shot_Update()
        {
            gunDirection.AddEulerAnglesZ(gunRotateSpeed * Time.deltaTime);
            // The gun angle relative to the skeleton is divided by 360 to give a path position, so
            // 90 degrees places the gun a quarter of the way along GunPath.
            pathConstraint.Position = Utils.Angle360(-skAnim.transform.up, gunDirection.right, skAnim.transform.right) / 360;
        }
        void Ready_Update()
        {
            // Emission swings between 0.25 and 0.25 + emissionPower; with emissionPower 1 it goes
            // from 0.25 to 1.25 and back.
            targetMaterial.SetFloat(Consts.emissionPowerId, 0.25f + Mathf.PingPong(fsm.tmpTime * emissionSpeed, emissionPower));
            if (fsm.tmpTime >= readyExplosionDuration)
            {
                Kill();
            }
        }
        protected void OnSpawned(SpawnPool pool)
        {
            this.pool = pool;
            Hp = maxHp;
            isHitPlatform = false;
            rigid.isKinematic = false;
            skAnim.gameObject.SetActive(true);
            ToggleHitter(true);
            prePos = transform.position;
            prePos.z = 0;
            // The sprite starts rotated 180 degrees and is then tilted frame by frame from its
            // movement while it falls.
            skAnim.transform.SetLocalEulerAnglesZ(180);
            skAnim.AnimationState.SetAnimation(0, "Init", false);
            gunDirection.SetLocalEulerAnglesZ(0);
            // The path constraint is looked up again on every spawn, and its position is reset to
            // the start of the path.
            pathConstraint = skAnim.skeleton.FindPathConstraint("GunPath");
            pathConstraint.Position = 0;
            targetMaterial.SetFloat(Consts.emissionPowerId, 0);
            fsm.isLocked = false;
            fsm.ChangeState(EnemyStates.Jump);
        }
        void Dead_Enter()
        {
            gunTrigger.CancelShooting();
            // Shooting is cancelled before the sentry returns to its pool.
            pool.Despawn(transform);
        }
        protected override void PlayDeadEffect()
        {
            // Only the self-destruct from Ready plays the explosion; any other death uses the base
            // effect.
            if (fsm.LastState == EnemyStates.Ready)
            {
                explosionEffect.Play(transform.position, Vector3.forward);
            }
            else
            {
                base.PlayDeadEffect();
            }
        }
        protected override float GetDeadHitStopDuration()
        {
            return 0;
        }
        public void OnAttack(EnemyGunTrigger trigger)
        {
        }

        /// <summary>
        /// The end of the trigger's attack is what moves the sentry from Shot to Ready.
        /// </summary>
        public void OnAttackEnd(EnemyGunTrigger trigger)
        {
            fsm.ChangeState(EnemyStates.Ready);
            skAnim.AnimationState.SetAnimation(0, "ReadyExplosion", true);
        }

        private void OnCollisionEnter(Collision collision)
        {
            // A platform contact only stops the tilt tracking and keeps the sentry in Jump, while
            // a ground contact lands it.
            if (fsm.State != EnemyStates.Jump) return;
            if (collision.gameObject.layer == LayerMasks.platformLayer)
            {
                skAnim.transform.SetLocalEulerAnglesZ(0);
                isHitPlatform = true;
                return;
            }
            if (collision.gameObject.layer == LayerMasks.groundLayer)
            {
                Land();
            }
        }
    }
}
