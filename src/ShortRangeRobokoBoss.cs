/*
 * Melee boss that walks toward the player. From Move it chooses between a spear swing, a dash, a
 * jumping super swing and a backstep into a windmill guard, using CanSwing and three DecisionSets
 * updated each frame. During a dash, knife hits are parried: CalcDamage cancels the damage and
 * stuns the boss. Strong hits on the reflecting spear, and OnParry calls, lead to the same stun.
 * Spine events spawn the melee hitbox, end the dash parry window and switch the backstep force on
 * and off. Each attack, and each stun, ends by returning to Move.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using UnityEngine;


namespace Alvimex
{
    public class ShortRangeRobokoBoss : RobokoBossBase, IParriable
    {
        [Header("Move")]
        [SerializeField]
        private float moveSpeed;

        /// <summary>
        /// The last spawned melee hitbox. Melee_Exit clears it, and CalcDamage despawns it when a
        /// dash parry happens while it is still active.
        /// </summary>
        protected EnemyMeleeArea meleeArea;
        [Header("Melee")]
        [SerializeField]
        private Transform meleePrefab;
        [SerializeField]
        private float attackMoveSpeed;
        /// <summary>
        /// Sensor distance below which CanSwing allows a swing.
        /// </summary>
        [SerializeField]
        private float swindDistance = 2;
        [SerializeField]
        private float meleeCooldown;
        [SerializeField]
        private float meleeScale;
        [SerializeField]
        private float stunDuration;
        [SerializeField]
        private AudioClip swingClip;


        [Header("SuperMelee")]
        [SerializeField]
        private EffectDefine superMeleeHitEffect;
        [SerializeField]
        private GameObject superMeleeChargeEffect;
        [SerializeField]
        private GameObject superMeleeChargeEndEffect;

        [SerializeField]
        private AudioClip superMeleeChargeClip;
        [SerializeField]
        private AudioClip superMeleeJumpClip;
        [SerializeField]
        private WaitPair superMeleeWait;
        [SerializeField]
        private float superMeleeSwingDuration;
        [SerializeField]
        private float superMeleeJumpAngle = 45;


        [SerializeField]
        private DecisionSet superMeleeDecision;

        [Header("Dash")]
        [SerializeField]
        private float dashStartDistance;
        [SerializeField]
        private EffectDefine dashParryEffect;
        [SerializeField]
        private DecisionSet dashDecision;
        [Header("Windmill")]
        [SerializeField]
        private GameObject[] windMillTrails;
        [SerializeField]
        private float backStepForce;
        [SerializeField]
        private float windmillDuration;
        [SerializeField]
        private float windmillMaxDistance;
        [SerializeField]
        private ParticleSystem windmillSmoke;
        [SerializeField]
        private ReflectSpear reflectSpear;
        [SerializeField]
        private AudioClip windmillClip;

        [SerializeField]
        private DecisionSet windMillDecision;

        private Sensor sensor;
        private RobokoDash dash;
        private KdCharacterTargetJump targetJump;
        /// <summary>
        /// Opened by OnDashStart; closed by the SpearMeleeEnd event or by Parried.
        /// </summary>
        private bool dashParriable;
        /// <summary>
        /// Set and cleared by the BackStepJumpStart and BackStepJumpEnd events; Guard_Enter pushes
        /// the boss only while it is true.
        /// </summary>
        private bool backStepStarted;

        [SerializeField]
        private LightEffect windmillLight;



        protected override void Awake()
        {
            base.Awake();


            dash = GetComponent<RobokoDash>();
            dash.DashStartDistance = dashStartDistance;
            dash.OnDashStart = OnDashStart;

            sensor = GetComponent<Sensor>();
            sensor.Init(center, new SensorSetting() { useDistance = true, useRaycast = true });

            targetJump = GetComponent<KdCharacterTargetJump>();
            targetJump.ClampOffset = 2;

            // Moved up to the boss's parent, so the charge-end effect stays where it is placed
            // when the boss jumps away.
            superMeleeChargeEndEffect.transform.parent = transform.parent;

            // The spear's parriable reports to this boss, and strong hits on it go straight to
            // Parried.
            reflectSpear.parriable.iPariable = this;
            reflectSpear.OnStrongHit = Parried;

            dashDecision.Init();
            superMeleeDecision.Init();
            windMillDecision.Init();
        }

        protected override void SetStrong()
        {
            // 動きを早くする。
            moveSpeed = 10;
            attackMoveSpeed = 2.5f;

            superMeleeWait.cooldown = 0.5f;
            dashDecision.decitionTime = 1;
        }
        protected override void SetEasy()
        {
            // Easy mode zeroes the windmill decision's probability and its increase, and slows the
            // dash decision to 2.
            windMillDecision.probability = windMillDecision.probabilityUp = 0;
            dashDecision.decitionTime = 2;
            if (IsStrong)
                moveSpeed = 9;
            else
                moveSpeed = 7;

        }
        protected override void Start()
        {
            base.Start();
            skAnim.AnimationState.SetAnimation(2, "Equip/BossSpear", false);

        }
        private void Init_Enter()
        {
            StartCoroutine(Init());
        }
        private void Idle_Enter()
        {
            // Unless repeating, the boss opens with a dash before it ever enters Move.
            if (isRepeatState)
            {
                fsm.ChangeState(EnemyStates.Repeat);
            }
            else
            {
                Move(transform.position + Vector3.up * CharacterController.skinWidth);
                fsm.ChangeState(EnemyStates.Dash);
            }
        }
        private void Move_Enter()
        {
            CharacterMovement.MovementSpeed = moveSpeed;

            PathFindType = PathFindTypes.CurrentPos;

            FacingMode = FacingMode.MoveDir;
            IsMoveToPlayer = true;

            dir4AnimStr = "/BossMove";
            OnChangeDirZ(0);


        }

        /// <summary>
        /// All three decisions tick every frame, and the checks run in priority order: swing, super
        /// jump, dash, windmill. Dash and windmill also need the sensor ray to hit. The windmill
        /// further needs the player aiming at this boss within windmillMaxDistance.
        /// Short-circuiting means a decision is not asked when an earlier condition in its check
        /// fails.
        /// </summary>
        private void Move_Update()
        {
            dashDecision.Update();
            superMeleeDecision.Update();
            windMillDecision.Update();

            if (CanSwing())
            {
                fsm.ChangeState(EnemyStates.Melee);
            }
            else if (superMeleeDecision.Decision())
            {
                fsm.ChangeState(EnemyStates.SpecialJump);
            }
            else if (sensor.RayHitted && dashDecision.Decision())
            {
                fsm.ChangeState(EnemyStates.Dash);
            }
            else if (sensor.RayHitted && player.Aim.Target == this && sensor.Distance <= windmillMaxDistance && windMillDecision.Decision())
            {
                fsm.ChangeState(EnemyStates.Guard);
            }

        }
        private void Move_Exit()
        {
            // Clearing the suffix keeps direction changes from overwriting the attack animations
            // that follow.
            dir4AnimStr = null;
        }
        private IEnumerator Melee_Enter()
        {
            IsMoveToPlayer = true;
            FacingMode = FacingMode.None;

            CharacterMovement.MovementSpeed = attackMoveSpeed;

            var track = skAnim.AnimationState.SetAnimation(0, "Melee/SpearSwing", false);

            track.MixDuration = 0;

            // The hitbox itself comes from the Melee Spine event; this only waits for the swing
            // animation to finish.
            yield return new WaitUntil(() => track.IsComplete);

            fsm.ChangeState(EnemyStates.Move);
        }
        private void Melee_Exit()
        {
            meleeArea = null;
        }
        private IEnumerator Dash_Enter()
        {
            dir4AnimStr = "/DashReady";
            OnChangeDirZ(0);

            // Runs the dash coroutine to its end; RobokoDash calls OnDashStart when the dash
            // actually starts.
            yield return dash.Dash();


            Character.MovementState.ChangeState(KdMovementStates.Idle);
            fsm.ChangeState(EnemyStates.Melee);
        }
        private void OnDashStart()
        {
            dashParriable = true;
            dir4AnimStr = null;
        }
        private IEnumerator Guard_Enter()
        {
            IsMoveToPlayer = false;
            FacingMode = FacingMode.None;
            backStepStarted = false;

            var track = skAnim.AnimationState.SetAnimation(0, "SE/BackStep", false);

            // The push direction is fixed at the start, pointing away from the player on the XZ
            // plane.
            var dir = (transform.GetXZPosition() - player.transform.GetXZPosition()).normalized;

            while (!track.IsComplete)
            {
                if (backStepStarted)
                {
                    // The force is scaled by deltaTime and applied only between the two backstep
                    // events.
                    Controller.AddForce(dir * backStepForce * Time.deltaTime);
                }
                yield return null;

                // ヒットストップ
                while (TimeManager.Inst.IsTimeScale0())
                {
                    yield return null;
                }
            }

            FaceToPlayer();

            SoundManager.Inst.PlaySEForce(windmillClip);

            skAnim.AnimationState.SetAnimation(0, dir4.Normalize().FastToString() + "/Windmill", true);
            ToggleWindmill(true);
            // 反射物を反射する向きにする。
            windmillSmoke.transform.forward = -Consts.xDirs[(int)dir4];
            // The spear's rotator and the smoke point in opposite directions along the same facing
            // axis.
            reflectSpear.rotator.forward = Consts.xDirs[(int)dir4];


            yield return new WaitForSeconds(windmillDuration);

            ToggleWindmill(false);
            fsm.ChangeState(EnemyStates.Move);

        }


        private IEnumerator Stun_Enter()
        {
            IsMoveToPlayer = false;

            dash.Cancel();
            ToggleWindmill(false);

            // A parry during the windmill plays the full parried-windmill animation; any other
            // stun lasts stunDuration.
            if (fsm.LastState == EnemyStates.Guard)
            {
                var track = skAnim.AnimationState.SetAnimation(0, "Melee/ParriedWindmillBoss", false);
                yield return new WaitUntil(() => track.IsComplete);
            }
            else
            {
                skAnim.AnimationState.SetAnimation(0, "Melee/ParriedBoss", false);
                yield return new WaitForSeconds(stunDuration);
            }

            fsm.ChangeState(EnemyStates.Move);
        }

        private IEnumerator SpecialJump_Enter()
        {
            IsMoveToPlayer = false;
            FacingMode = FacingMode.None;

            Controller.SetMovement(Vector3.zero);
            CharacterMovement.enabled = false;
            superMeleeChargeEffect.SetActive(true);

            SoundManager.Inst.PlaySEForce(superMeleeChargeClip);


            skAnim.AnimationState.SetAnimation(0, "Melee/SuperSpearSwingReady", true);
            yield return superMeleeWait.DelayWait;

            superMeleeChargeEffect.SetActive(false);
            superMeleeChargeEndEffect.transform.position = transform.position;
            superMeleeChargeEndEffect.SetActive(true);

            FaceToPlayer();
            skAnim.AnimationState.SetAnimation(0, "Melee/SuperSpearSwingJump", false);
            targetJump.StartJumpPredict(player.transform.position, player.GetVelocity(), superMeleeJumpAngle);
            SoundManager.Inst.PlaySEForce(superMeleeJumpClip);

            // 落下(swing)のアニメ開始時間を求める。
            var tmpTime = 2 * targetJump.Velocity.y / Controller.Gravity - superMeleeSwingDuration;

            // Flight time back to launch height is 2·vy/g, and the swing starts
            // superMeleeSwingDuration before that. Example: vy 10 and Gravity 20 give a 1 s
            // flight, so a 0.3 s swing starts at 0.7 s.
            yield return new WaitForSeconds(tmpTime);

            skAnim.AnimationState.SetAnimation(0, "Melee/SuperSpearSwing", false);
            // Resetting fsm.tmpTime gives a one-second fallback if a landing is never detected.
            fsm.tmpTime = 0;

            yield return new WaitUntil(() => Controller.JustGotGrounded || fsm.tmpTime > 1);

            superMeleeHitEffect.Play(transform.position, Vector3.forward, 1, 1);


            yield return superMeleeWait.CooldownWait;

            var track = skAnim.AnimationState.SetAnimation(0, "Melee/SuperSpearSwingEnd", false);
            yield return new WaitUntil(() => track.IsComplete);

            // Movement comes back after the end animation; SpecialJump_Exit also restores it
            // when the state is left early.
            CharacterMovement.enabled = true;
            // Leaving this state by any path runs SpecialJump_Exit, which turns the charge effects
            // off and re-enables movement.
            fsm.ChangeState(EnemyStates.Move);
        }
        private void SpecialJump_Exit()
        {
            superMeleeChargeEffect.SetActive(false);
            superMeleeChargeEndEffect.SetActive(false);
            CharacterMovement.enabled = true;
        }
        private void Dead_Enter()
        {
            dash.Cancel();
            ToggleWindmill(false);
            skAnim.AnimationState.SetAnimation(2, "Equip/BossSpear", false);
        }
        public override void PlayLastExplosion()
        {
            base.PlayLastExplosion();
            skAnim.AnimationState.SetEmptyAnimation(2, 0);
        }
        protected bool CanSwing()
        {
            // Needs fsm.tmpTime to reach meleeCooldown and the sensor ray to hit within
            // swindDistance.
            return fsm.tmpTime >= meleeCooldown
                && sensor.Distance < swindDistance
                && sensor.RayHitted;
        }
        // 攻撃を弾く処理。
        protected virtual void Parried(Vector3 dir)
        {
            // A dead boss ignores parries, so no stun replaces the death state.
            if (IsDead())
                return;


            Controller.Impact(dir, 20);
            fsm.ChangeState(EnemyStates.Stun);

            dashParriable = false;
        }
        private void ToggleWindmill(bool toggle)
        {
            foreach (var item in windMillTrails)
            {
                // Trail children sit at z 0.1 when facing NE and -0.1 otherwise, set even when the
                // trails are being turned off.
                item.transform.GetChild(0).SetLocalPositionZ(dir4.Normalize() == Dir4.NE ? 0.1f : -0.1f);
                item.SetActive(toggle);
            }

            if (toggle)
            {
                windmillSmoke.Play();
                windmillLight.ManualStart(LightState.PlaneUp);
            }
            else
            {
                windmillSmoke.Stop();
                windmillLight.ManualStart(LightState.Idle);
            }

            reflectSpear.gameObject.SetActive(toggle);
        }
        protected void Melee(Transform meleePrefab, float scale)
        {
            // The hitbox faces left or right along X from GetDir(), sits at the default Y plane
            // and is parented to the boss, so it moves with it.
            var xzDirNormalized = Vector3.right * GetDir();

            var melee = Pool.EnemyAttacks.Spawn(meleePrefab
               , transform.position + Vector3.up * Consts.defaultYPlane
               , Quaternion.LookRotation(xzDirNormalized, Vector3.up)
               , transform);

            // Only X and Z are scaled, so meleeScale widens the area without making it taller.
            melee.localScale = new Vector3(scale, 1, scale);

            meleeArea = melee.GetComponent<EnemyMeleeArea>();
            meleeArea.SourceTargetBase = this;
            melee.GetComponent<Parriable>().iPariable = this;
        }
        protected override int CalcDamage(HitInfo hitInfo)
        {
            // ダッシュ中にダメージをくらいそうになったらパリィしてダメージを回避。
            if (dashParriable && HasDamageSourceFlag(DamageSourceFlags.Knife))
            {
                // 攻撃範囲を消す。
                if (meleeArea != null && meleeArea.gameObject.activeSelf)
                    meleeArea.Despawn();

                // Only knife damage during the dash parry window lands here; the boss is stunned,
                // a parry hit stop runs and 0 damage is returned.
                Parried(-hitInfo.normal);
                TimeManager.Inst.HitStop(Consts.parryHitStopDuration);
                dashParryEffect.Play(hitInfo.pos, Vector3.forward, 1, 1);

                return 0;
            }

            return base.CalcDamage(hitInfo);
        }
        protected override void OnEvent(TrackEntry trackEntry, Spine.Event e)
        {
            base.OnEvent(trackEntry, e);
            // The base handles DeadBlow first; these names drive the hitbox, the parry window and
            // the backstep force.
            if (e.Data.Name == "Melee")
            {
                SoundManager.Inst.PlaySEForce(swingClip);
                Melee(meleePrefab, meleeScale);

            }
            else if (e.Data.Name == "SpearMeleeEnd")
            {
                dashParriable = false;

            }
            else if (e.Data.Name == "BackStepJumpStart")
            {
                backStepStarted = true;
            }
            else if (e.Data.Name == "BackStepJumpEnd")
            {
                backStepStarted = false;
            }
        }


        /// <summary>
        /// Parries coming through the IParriable interface, from the melee hitbox and the spear,
        /// take the same path as a strong spear hit.
        /// </summary>
        public void OnParry(Vector3 dir)
        {
            Parried(dir);
        }
        protected IEnumerator Repeat_Enter()
        {
            yield return new WaitForSeconds(repeatDelay);

            // Waits repeatDelay and then re-enters repeatState.
            fsm.ChangeState(repeatState);
        }
    }



}
