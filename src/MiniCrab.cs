/*
 * A small pooled crab enemy run by a state machine. Init picks a layer and enters Init, which
 * either idles in place or plays JumpStart and jumps, either to SpawnJumpPos or to a random point
 * on the chosen side. Jump_Update switches to the falling animation once the height drops and
 * moves to Idle on landing. After Land finishes, fixed crabs wait in Ready and fire every
 * fixShotDuration while IsFixShotReady is set from outside. Other crabs walk toward the player and
 * fire every attackDuration. Dead_Enter returns the crab to the pool that spawned it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using Spine;
using MonsterLove.StateMachine;

namespace Alvimex
{
    public class MiniCrab : Enemy, IAttackReaction
    {
        [SerializeField]
        private Transform aimArm;
        [SerializeField]
        private Transform aimDirection;
        [SerializeField]
        private Transform reverseScissor;
        [SerializeField]
        private EnemyGunTrigger gunTrigger;
        [SerializeField]
        private EffectDefine jumpEffect;
        [SerializeField]
        private float attackDuration;
        [SerializeField, VectorXZ]
        private Vector3 jumpRangeMin;
        [SerializeField, VectorXZ]
        private Vector3 jumpRangeMax;
        [Header("固定用"), SerializeField]
        private float fixShotDuration;

        // 固定位置用
        public bool IsDefaultFixPosition { get; set; }
        /// <summary>
        /// Selects the obstacle layer, a jump to SpawnJumpPos, the Ready state instead of Move, and
        /// no hit stop on death.
        /// </summary>
        public bool IsFixPosition { get; set; }
        /// <summary>
        /// Gates the timer in Ready_Update; while it is false the crab only aims.
        /// </summary>
        public bool IsFixShotReady { get; set; }
        public Vector3 SpawnJumpPos { get; set; }
        /// <summary>
        /// Picks the side for a random jump: left draws x from jumpRangeMin.x to -0.5, right draws
        /// it from 0.5 to jumpRangeMax.x.
        /// </summary>
        public bool IsJumpPosLeft { get; set; }

        private KdCharacterTargetJump jump;
        /// <summary>
        /// Height on the previous frame, compared by Jump_Update to detect the descent.
        /// </summary>
        private float tmpY;
        private float readyTime;
        private bool isDowned; // 下がりきったかどうか
        private SpawnPool pool;
        private Spine.TrackEntry fireTrack;


        protected override void Awake()
        {
            base.Awake();
            IsDisabledEnemyMark = true;
            enableOutRangeKill = false;

            PathFindType = PathFindTypes.CurrentPos;

            // 射撃の間隔をバラけさせる
            fixShotDuration *= UnityEngine.Random.Range(0.8f, 1.2f);

            gunTrigger.attackReaction = this;
            jump = GetComponent<KdCharacterTargetJump>();
            // Keeps the track-1 "Fire" entry so OnAttack can restart it on every shot.
            fireTrack = skAnim.ReserveTrack(1, "Fire");
        }

        /// <summary>
        /// Overriding without calling base keeps the base Start from running; setup comes from
        /// OnSpawned and Init instead.
        /// </summary>
        protected override void Start() { }

        /// <summary>
        /// Pool spawn callback: stores the pool for Dead_Enter and clears all three fix flags, so
        /// the caller must set them after spawning and before Init.
        /// </summary>
        protected void OnSpawned(SpawnPool pool)
        {
            this.pool = pool;

            IsFixPosition = false;
            IsFixShotReady = false;
            IsDefaultFixPosition = false;
        }


        public void Init()
        {
            // Restores full health and hit detection, because pooled instances are reused after
            // dying.
            Hp = maxHp;
            ToggleHitter(true);
            if (IsFixPosition)
            {
                gameObject.layer = LayerMasks.obstacleLayer;
            }
            else
            {
                gameObject.layer = LayerMasks.enemyLayer;
            }

            aimDirection.gameObject.SetActive(true);
            IsMoveToPlayer = false;
            CharacterMovement.enabled = false;
            if (Character != null) Character.ConditionState.ChangeState(KdCharacterConditions.Normal);
            fsm.isLocked = false;
            fsm.ChangeState(EnemyStates.Init);
        }


        private IEnumerator Init_Enter()
        {
            // Crabs placed with IsDefaultFixPosition skip the jump entirely and go straight to
            // Ready.
            if (IsDefaultFixPosition)
            {
                skAnim.AnimationState.SetAnimation(0, "Idle", true);
                fsm.ChangeState(EnemyStates.Ready);
                yield break;
            }

            aimDirection.gameObject.SetActive(false);
            skAnim.AnimationState.SetAnimation(0, "JumpStart", false);
            // Waits two frames after starting JumpStart before the jump is launched.
            yield return null;
            yield return null;
            Jump();
            fsm.ChangeState(EnemyStates.Jump);
        }


        public void Jump()
        {
            jumpEffect.Play(transform.position, Vector3.forward);

            Vector3 jumpPos;
            if (IsFixPosition)
            {
                jumpPos = SpawnJumpPos;
                jump.showRegion = false;
            }
            else
            {
                // With IsJumpPosLeft, x falls between jumpRangeMin.x and -0.5; otherwise it falls
                // between 0.5 and jumpRangeMax.x. The strip from -0.5 to 0.5 is never chosen.
                var minX = IsJumpPosLeft ? jumpRangeMin.x : 0.5f;
                var maxX = IsJumpPosLeft ? -0.5f : jumpRangeMax.x;
                jumpPos = new Vector3(
                    UnityEngine.Random.Range(minX, maxX),
                    0f,
                    UnityEngine.Random.Range(jumpRangeMin.z, jumpRangeMax.z)
                );
                jump.showRegion = true;
            }
            jump.ForceStartJump(jumpPos, 45f);
            // Records the take-off height and clears isDowned so Jump_Update can detect the apex
            // afresh.
            tmpY = transform.position.y;
            isDowned = false;
        }


        private void Jump_Update()
        {
            // Example: y was 3.0 on the last frame and is 2.9 now, so the difference is -0.1 and
            // "Jump" starts; isDowned stops it restarting every frame.
            if (!isDowned && transform.position.y - tmpY < 0f)
            {
                skAnim.AnimationState.SetAnimation(0, "Jump", false);
                isDowned = true;
            }
            tmpY = transform.position.y;

            if (Controller.JustGotGrounded) fsm.ChangeState(EnemyStates.Idle);
        }


        private IEnumerator Idle_Enter()
        {
            TrackEntry t = skAnim.AnimationState.SetAnimation(0, "Land", false);
            // Waits for Land to finish before showing the aim and choosing the next state.
            yield return new WaitUntil(() => t.IsComplete);
            aimDirection.gameObject.SetActive(true);
            if (IsFixPosition)
            {
                skAnim.AnimationState.SetAnimation(0, "Idle", true);
                fsm.ChangeState(EnemyStates.Ready);
            }
            else
            {
                skAnim.AnimationState.SetAnimation(0, "Move", true);
                IsMoveToPlayer = true;
                CharacterMovement.enabled = true;
                fsm.ChangeState(EnemyStates.Move);
            }
        }

        private void Move_Update()
        {
            Aim();

            // fsm.tmpTime is treated as time spent in the state; zeroing it after each shot spaces
            // the shots attackDuration apart.
            if (fsm.tmpTime < attackDuration) return;
            fsm.tmpTime = 0f;
            Shot();
        }

        private void Ready_Enter()
        {
            readyTime = 0f;
        }

        private void Ready_Update()
        {
            Aim();
            if (!IsFixShotReady) return;
            // readyTime is not reset when IsFixShotReady turns off, so leaving and re-entering the
            // zone resumes the count and can fire early.
            readyTime += Time.deltaTime;
            if (readyTime < fixShotDuration) return;
            readyTime = 0f;
            Shot();
        }

        private void Aim()
        {
            AimToPlayer(aimDirection, aimArm, gunTrigger, false);
            // Mirrors the scissor on Y depending on whether the aim's Z angle points to the right
            // half (below 90 or above 270 degrees) or the left half.
            if (aimDirection.eulerAngles.z < 90f || aimDirection.eulerAngles.z > 270f)
            {
                reverseScissor.SetLocalScaleY(-1f);
            }
            else
            {
                reverseScissor.SetLocalScaleY(1f);
            }
        }

        private void Shot()
        {
            gunTrigger.StartShot();
        }

        private void Dead_Enter()
        {
            // Hides the region shown for a random jump, cancels any pending shot and hands the
            // crab back to the pool stored in OnSpawned.
            jump.HideRegion();
            gunTrigger.CancelShooting();
            pool.Despawn(transform);
        }

        protected override float GetDeadHitStopDuration()
        {
            // Fixed-position crabs die with no hit stop; other crabs keep the base duration.
            if (!IsFixPosition) return base.GetDeadHitStopDuration();
            return 0f;
        }

        /// <summary>
        /// Left empty so a dying mini crab skips the base darkening.
        /// </summary>
        protected override void DeadDarken()
        {
        }

        // 一匹だけの勝利モーション
        public void Joy()
        {
            aimDirection.gameObject.SetActive(false);
            skAnim.AnimationState.SetAnimation(0, "CrabJoy", true);
        }

        public void OnAttack(EnemyGunTrigger trigger)
        {
            // Rewinds the Fire track so its animation replays from the start on every shot.
            fireTrack.TrackTime = 0f;
        }

        public void OnAttackEnd(EnemyGunTrigger trigger)
        {
        }
    }
}
