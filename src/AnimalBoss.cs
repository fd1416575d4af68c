/*
 * Runs a boss enemy through a state machine whose Enter and Update handlers are chained by Next,
 * NextFsm and direct ChangeState calls. After the intro in Init, Move walks toward the player
 * until the sensor reports steep ground or a short distance; a Spine animation event then hands
 * off to MoveStop, which either hops forward or starts a jump attack. Attack states drive several
 * Spine animation tracks, and OnEvent turns named animation events into the actual jumps and
 * trigger shots. The shared jumpPos is written by each jump state before the event that reads it
 * fires, and Dead_Enter cancels every trigger and tracked coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Spine;
using Spine.Unity;
namespace Alvimex
{
    public class AnimalBoss : Boss, IAttackReaction
    {
        [Header("Animal")]
        [SerializeField] AnimalInit animalInit = default;
        [SerializeField] Transform sensorEye = default;
        /// <summary>
        /// Rolled in Next after each attack; when Decision succeeds the boss walks again instead of
        /// drawing a new attack.
        /// </summary>
        [SerializeField] Probability moveProbability = default;

        [Header("Move")]
        [SerializeField] float moveStopAngle = default;
        /// <summary>
        /// Used only for the hop in MoveStop when the walk ended through the MoveJump animation
        /// event.
        /// </summary>
        [SerializeField] float moveEndJumpDegree = default;
        [SerializeField] float moveEndJumpDistance = default;
        /// <summary>
        /// Together with moveStopAngle this forms IsMoveStopCondition: the walk ends once the
        /// player is closer than this or the ground angle is steeper than moveStopAngle.
        /// </summary>
        [SerializeField] float moveStopDistance = default;
        [SerializeField] EffectDefine landEffect = default;

        [Header("Trigger")]
        [SerializeField] EnemyMultiGunTrigger shoutTrigger = default;
        [SerializeField] EnemyVerticalMissileTrigger verticalMissileTrigger = default;
        [SerializeField] EnemyTailStampTrigger tailStampTrigger = default;
        [SerializeField] EnemyWhipGunTrigger whipTrigger = default;
        [SerializeField] EnemyHighMissileTrigger missileTrigger = default;
        [SerializeField] EnemyShoutDistortionTrigger shoutDistortionTrigger = default;

        [Header("VerticalMissile")]
        [SerializeField] int verticalMissileCount = default;
        [SerializeField] WaitPair verticalMissileWait = default;
        [SerializeField] Transform verticalMissileStrong = default;

        [Header("Missile")]
        [SerializeField] Transform[] missilePoints = default;
        [SerializeField] int missileCount = default;
        [SerializeField] WaitPair missileWait = default;

        [Header("Shout")]
        [SerializeField] EffectDefine shoutStartEffect = default;
        [SerializeField] float shoutDuration = default;
        [SerializeField] float shoutCenterLookX = default;
        [SerializeField] WaitPair shoutWait = default;
        [SerializeField] AudioSource shoutLoopSource = default;
        [SerializeField] GameObject shoutLoopEffect = default;
        [SerializeField] GameObject distortion = default;
        [SerializeField] Transform shoutPoint = default;
        [SerializeField] Transform shoutFixPoint = default;

        [Header("TailStamp")]
        [SerializeField] WaitPair tailStampWait = default;
        [SerializeField] AudioClip tailSwingClip = default;
        [SerializeField] float stampEnableDistanceFromEdge = default;

        [Header("TailShot")]
        [SerializeField] WaitPair tailShotWait = default;

        [Header("SpecialJump")]
        [SerializeField] float SpecialJumpDegree = default;
        /// <summary>
        /// Player distance that separates SpecialJump from a short Ready jump in Move_Enter, and
        /// the minimum landing distance SpecialJump_Enter tries to keep.
        /// </summary>
        [SerializeField] float specialJumpMinDistance = default;
        [SerializeField] EffectDefine specialJumpStartEffect = default;
        [SerializeField] EffectDefine specialJumpLandEffect = default;
        [SerializeField] Transform regionPrefab = default;

        [Header("SequenceJump")]
        [SerializeField] int sequenceJumpCount = default;
        [SerializeField] float sequenceJumpDegree = default;
        [SerializeField] float sequenceJumpAngle = default;
        [SerializeField] float sequenceJumpDistance = default;
        [SerializeField] Waiter sequenceJumpCooldown = default;

        [Header("Charge")]
        [SerializeField] Waiter chargeCooldown = default;
        [SerializeField] float chargeTailShotDelay = default;

        Sensor sensor;
        KdCharacterTargetJump jump;
        /// <summary>
        /// Shared target for every jump; Ready, SequenceJump, SpecialJump_Enter and Charge_Enter
        /// write it before the animation event that calls jump.StartJump reads it.
        /// </summary>
        Vector3 jumpPos;
        /// <summary>
        /// Walking direction with y zeroed, frozen when the stop condition first holds and reused
        /// for the MoveStop hop.
        /// </summary>
        Vector3 moveDir;
        bool moveEnd; // MoveでJumpに変わるフレーム用
        /// <summary>
        /// Set by the MoveJump or MoveStop animation event to choose which branch MoveStop_Enter
        /// takes.
        /// </summary>
        bool isMoveEndJump;
        /// <summary>
        /// Set by Move_Enter so the next Ready jump aims at the player and not at the world origin;
        /// Ready clears it again.
        /// </summary>
        bool isToPlayerJump;
        /// <summary>
        /// Landing marker for the current special jump, kept so it can be despawned on landing or
        /// on death.
        /// </summary>
        Transform jumpRegion;
        Coroutine shoutDistortionCoroutine;
        Coroutine specialJumpCoroutine;
        /// <summary>
        /// Remembered so GetChargeState can alternate the add-on attack between consecutive
        /// charges.
        /// </summary>
        EnemyStates lastChargeState;

        /// <summary>
        /// Passed negated to room.IsOutsideRoom in Next; when that check reports the boss outside,
        /// Next sends it to Ready.
        /// </summary>
        [SerializeField] float roomAdjustOffset = 5f;
        [SerializeField] float roomAdjustJumpDistance = 5f;
        [SerializeField] float roomAdjustJumpAngle = 20f;
        
        protected override void Awake()
        {
            // Seven attack states feed the random draw; Move, MoveStop, Ready and SpecialJump are
            // entered only through explicit ChangeState calls in this class.
            base.Awake();
            
            states = new[]
            {
                EnemyStates.Shout,
                EnemyStates.VerticalMissile,
                EnemyStates.Missile,
                EnemyStates.TailStamp,
                EnemyStates.TailShot,
                EnemyStates.SequenceJump,
                EnemyStates.Charge,
            };
            nextStateList = new List<EnemyStates>(states);

            sensor = GetComponent<Sensor>();
            // The sensor reports distance and ground angle from sensorEye, which Face keeps turned
            // toward the facing direction.
            sensor.Init(sensorEye, new SensorSetting { useDistance = true, useGroundAngle = true });
            
            jump = GetComponent<KdCharacterTargetJump>();
            jump.landEffect = landEffect;
            // Spine events are routed through OnEvent, and this boss is registered as the vertical
            // missile trigger's attack reaction so each launch plays a track 5 animation.
            jump.ClampOffset = 2f;
            
            skAnim.AnimationState.Event += OnEvent;
            verticalMissileTrigger.attackReaction = this;
        }

        /// <summary>
        /// Strong tuning: shorter or zero delays and cooldowns, a stronger vertical missile bullet
        /// and a fixed five-second shout.
        /// </summary>
        protected override void SetStrong()
        {
            verticalMissileWait.delay = 0f;
            verticalMissileWait.cooldown = 0.5f;
            verticalMissileTrigger.endDelay = 0.15f;
            verticalMissileTrigger.bulletPrefab = verticalMissileStrong;
            missileWait.delay = 0.25f;
            missileWait.cooldown = 1f;
            shoutWait.delay = 0f;
            shoutWait.cooldown = 0.5f;
            shoutDuration = 5f;
            shoutTrigger.shotNum = 4;
            tailStampWait.cooldown = 0f;
            tailShotWait.cooldown = 0f;
        }

        /// <summary>
        /// Easy tuning reads IsStrong: a strong boss gets a fixed six-second shout, otherwise the
        /// current duration grows by half, so 4 seconds becomes 6.
        /// </summary>
        protected override void SetEasy()
        {
            shoutTrigger.multiNum = 16;
            whipTrigger.multiNum = 10;
            whipTrigger.coolTime = 0.04f;
            missileCount = 4;
            if (IsStrong)
            {
                shoutTrigger.shotNum = 4;
                shoutDuration = 6f;
            }
            else
            {
                shoutDuration *= 1.5f;
            }
            tailStampWait.cooldown = 1f;
            tailShotWait.cooldown = 1f;
            chargeCooldown.time = 1f;
        }
        
        /// <summary>
        /// Picks the Strong or Normal skin, plays or skips the intro, waits one more frame, then
        /// shows the enemy mark and goes to Repeat or Move.
        /// </summary>
        IEnumerator Init_Enter()
        {
            skAnim.SetSkinAndApply(skAnim.skeleton.Data.FindSkin(IsStrong ? "Strong" : "Normal"));
            FaceToPlayer();
            
            if (!IsSkipInit())
            {
                yield return animalInit.Init(IsStrong, GetInitCameraMoveDelay());
            }
            else
            {
                animalInit.Skip();
            }
            yield return null; // ゲームを始められない現象を防止（予防）
            IsDisabledEnemyMark = false;
            
            if(isRepeatState) fsm.ChangeState(EnemyStates.Repeat);
            else fsm.ChangeState(EnemyStates.Move);
        }

        /// <summary>
        /// If the stop condition already holds on entry, the walk is skipped: a player farther than
        /// specialJumpMinDistance gets a SpecialJump, otherwise a Ready jump toward the player.
        /// </summary>
        void Move_Enter()
        {
            FacingMode = FacingMode.None;
            FaceToPlayer();
            
            sensor.Update();
            if (IsMoveStopCondition())
            {
                if (sensor.Distance > specialJumpMinDistance)
                {
                    fsm.ChangeState(EnemyStates.SpecialJump);
                }
                else
                {
                    isToPlayerJump = true;
                    fsm.ChangeState(EnemyStates.Ready);
                }
            }
            else
            {
                PathFindType = PathFindTypes.CurrentPos;
                IsMoveToPlayer = true;
                // The walk is the path follower moving toward the player at the current position,
                // with the Move animation played at 2.2 times speed.
                skAnim.AnimationState.SetAnimation(0, "Move", true).TimeScale = 2.2f;
                moveEnd = false;
            }
        }

        /// <summary>
        /// Once the stop condition holds, the first frame captures the flat walking direction and
        /// stops path following; later frames keep pushing along it until a MoveJump or MoveStop
        /// animation event changes state.
        /// </summary>
        void Move_Update()
        {
            if (!IsMoveStopCondition()) return;
            
            if (!moveEnd)
            {
                moveDir = Controller.CurrentDirection;
                moveDir.y = 0;
                IsMoveToPlayer = false;
                moveEnd = true;
            }
            CharacterMovement.SetMovement(moveDir);
        }

        /// <summary>
        /// Reads the values from the last sensor.Update; Move_Enter updates the sensor explicitly
        /// before its first check.
        /// </summary>
        bool IsMoveStopCondition()
        {
            return sensor.GroundAngle > moveStopAngle || sensor.Distance < moveStopDistance;
        }

        /// <summary>
        /// Clears moveEnd so stray MoveJump or MoveStop events cannot re-enter this state.
        /// </summary>
        IEnumerator MoveStop_Enter()
        {
            moveEnd = false;
            if (isMoveEndJump) // ジャンプで近づく
            {
                // Movement is disabled while KdCharacterTargetJump flies the boss
                // moveEndJumpDistance along moveDir and is enabled again once the animation ends
                // or fsm.tmpTime passes 1.
                CharacterMovement.StopMovementNoInertia();
                CharacterMovement.enabled = false;
                jump.StartJump(transform.position + moveDir * moveEndJumpDistance, moveEndJumpDegree);
                skAnim.ClearState();
                var t = skAnim.AnimationState.SetAnimation(0, "MoveJumpEnd", false);
                fsm.tmpTime = 0;
                yield return new WaitUntil(() => t.IsComplete || fsm.tmpTime > 1);
                CharacterMovement.enabled = true;
                Next();
            }
            else // 通常移動止まり
            {
                var t = skAnim.AnimationState.SetAnimation(0, "MoveStopEnd", false);
                yield return new WaitUntil(() => t.IsComplete);
                // The chosen jump attack is removed from nextStateList because it is being entered
                // directly here.
                var state = Utils.Lottery01() ? EnemyStates.SequenceJump : EnemyStates.SpecialJump;
                nextStateList.RemoveAll(s => s == state);
                fsm.ChangeState(state);
            }
        }

        /// <summary>
        /// Repositions with one jump: toward the player at roomAdjustJumpDistance plus 4 when
        /// isToPlayerJump is set, otherwise toward the world origin at roomAdjustJumpDistance. The
        /// jump itself starts on the JumpStart animation event.
        /// </summary>
        IEnumerator Ready_Enter()
        {
            FacingMode = FacingMode.None;
            Face(transform.position.x < 0 ? 1 : -1);

            if (isToPlayerJump)
            {
                jumpPos = GetJumpPos(player.transform.GetXZPosition(), roomAdjustJumpDistance + 4, roomAdjustJumpAngle);
            }
            else
            {
                jumpPos = GetJumpPos(Vector3.zero, roomAdjustJumpDistance, roomAdjustJumpAngle);
            }
            isToPlayerJump = false;
            CharacterMovement.enabled = false;
            skAnim.ClearState();
            var t = skAnim.AnimationState.SetAnimation(0, "Jump", false);

            Face(transform.position.x < jumpPos.x ? 1 : -1);
            
            yield return new WaitUntil(() => t.IsComplete || fsm.tmpTime > 1.5f);
                
            CharacterMovement.enabled = true;
            // Goes to NextFsm directly, so after Ready the room check and the move roll in Next
            // are skipped; NeedDelay also skips attack delays after Ready outside easy mode.
            NextFsm();
        }

        IEnumerator Shout_Enter()
        {
            FacingMode = FacingMode.None;
            // Near a side wall the boss faces the room's centre instead of the player; for
            // example, with maxCorner.x 20, x at -17 and shoutCenterLookX 5, 20 - 17 = 3 is under
            // 5, so it faces +1.
            if (room.maxCorner.x - Mathf.Abs(transform.position.x) < shoutCenterLookX)
            {
                Face(transform.position.x < 0 ? 1 : -1);
            }
            else
            {
                FaceToPlayer();
            }
            shoutStartEffect.Play();
            skAnim.AnimationState.SetAnimation(0, "Idle", true);
            if (NeedDelay(shoutWait)) yield return shoutWait.DelayWait;
            var t = skAnim.AnimationState.SetAnimation(0, "Shout", false);
            yield return new WaitUntil(() => t.IsComplete);
            shoutStartEffect.Stop();
            distortion.gameObject.SetActive(true);
            skAnim.AnimationState.SetAnimation(0, "Shouting", true);
            shoutLoopSource.Play();
            shoutLoopSource.volume = 1;
            shoutLoopEffect.SetActive(true);
            CameraManager.Inst.Shake(ShakeType.Middle);
            // The shot origin is copied from the moving shout point once, at the moment shooting
            // starts.
            shoutFixPoint.position = shoutPoint.position;
            shoutTrigger.StartShot();

            yield return new WaitForSeconds(shoutDuration);
            
            skAnim.AnimationState.SetAnimation(0, "Idle", true);
            StopShout();
            yield return shoutWait.CooldownWait;
            Next();
        }

        /// <summary>
        /// Shared by Shout and Dead_Enter; the loop sound fades out over 0.5 s, and SetLink ties
        /// that tween to this GameObject's lifetime.
        /// </summary>
        void StopShout()
        {
            distortion.SetActive(false);
            shoutTrigger.CancelShooting();
            shoutLoopSource.DOFade(0, 0.5f).SetLink(gameObject);
            shoutStartEffect.Stop();
            shoutLoopEffect.SetActive(false);
        }

        /// <summary>
        /// Each pass aims a jump at the player, at most sequenceJumpDistance away; with
        /// sequenceJumpCount 5, stamps follow jumps 1, 3 and 5 unless IsReallyStrong, which stamps
        /// after every jump.
        /// </summary>
        IEnumerator SequenceJump_Enter()
        {
            FacingMode = FacingMode.None;
            CharacterMovement.enabled = false;
            
            for (int i = 0; i < sequenceJumpCount; i++)
            {
                fsm.tmpTime = 0;
                FaceToPlayer();
                jumpPos = GetJumpPos(player.transform.GetXZPosition(), sequenceJumpDistance, sequenceJumpAngle);
                skAnim.ClearState();
                var t = skAnim.AnimationState.SetAnimation(0, "Jump", false);

                Face(transform.position.x < jumpPos.x ? 1 : -1);

                // fsm.tmpTime is reset each pass so the 1.5 s timeout applies to each jump
                // separately.
                yield return new WaitUntil(() => t.IsComplete || fsm.tmpTime > 1.5f);

                // 10連コンクリートを防ぐために奇数回でのみ叩きつける
                // ただし超強敵はすべてのジャンプで行う
                if (i % 2 == 0 || IsReallyStrong()) 
                {
                    tailStampTrigger.ShowRegion();
                    t = skAnim.AnimationState.SetAnimation(0, "TailStamp", false);
                    yield return new WaitUntil(() => t.IsComplete);
                }
            }
            
            CharacterMovement.enabled = true;
            skAnim.AnimationState.SetAnimation(0, "Idle", true);
            yield return sequenceJumpCooldown.Wait;
            Next();
        }
        
        /// <summary>
        /// The offset is scaled by 100 before clamping, so any target that is not almost on top of
        /// the boss yields a full-length jump. For example, a target 0.3 units away becomes 30 and
        /// is clamped to distance 5. Utils.ClampVectorXDir then limits it using angle and the
        /// facing direction.
        /// </summary>
        Vector3 GetJumpPos(Vector3 to, float distance, float angle)
        {
            var dir = Vector3.ClampMagnitude((to - transform.GetXZPosition()) * 100, distance);
            dir = Utils.ClampVectorXDir(dir, angle, GetDir(), distance);
            return transform.position + dir;
        }

        /// <summary>
        /// Aims at the player's position clamped into the room; if that is nearer than
        /// specialJumpMinDistance, up to 100 random room positions are tried, and the last one is
        /// kept even if none is far enough.
        /// </summary>
        IEnumerator SpecialJump_Enter()
        {
            jumpPos = PlayingManager.Inst.Room.ClampRoomPosNoSample(player.transform.position);
            if (Vector3.Distance(transform.position, jumpPos) < specialJumpMinDistance)
            {
                for (int i = 0; i < 100; i++)
                {
                    jumpPos = PlayingManager.Inst.Room.GetRandomRoomPosNoSample(4);
                    if (Vector3.Distance(transform.position, jumpPos) >= specialJumpMinDistance) break;
                }
            }
            
            // Kept in specialJumpCoroutine so Dead_Enter can stop it midway.
            specialJumpCoroutine = StartCoroutine(SpecialJumpCoroutine());
            yield return specialJumpCoroutine;
            NextFsm();
        }

        /// <summary>
        /// Shared by SpecialJump and Charge. It swaps in the special start and land effects and
        /// marks the landing spot, and the SpecialJumpStart event launches the jump. It then rolls
        /// until grounded or fsm.tmpTime passes 2, and afterwards restores the normal land effect.
        /// </summary>
        IEnumerator SpecialJumpCoroutine()
        {
            FacingMode = FacingMode.None;
            Face(transform.position.x < jumpPos.x ? 1 : -1);
            CharacterMovement.enabled = false;
            jump.startEffect = specialJumpStartEffect;
            jump.landEffect = specialJumpLandEffect;
            jumpRegion = Pool.Effects.Spawn<Transform>(regionPrefab, jumpPos, Quaternion.identity);
            jumpRegion.localScale = Vector3.one * 2;
            var t = skAnim.AnimationState.SetAnimation(0, "SpecialJump", false);
            yield return new WaitUntil(() => t.IsComplete);
            t = skAnim.AnimationState.SetAnimation(0, "Roll", true);
            yield return new WaitUntil(() => Controller.JustGotGrounded || fsm.tmpTime > 2);

            FaceToPlayer();
            
            Pool.Effects.Despawn(jumpRegion);
            jumpRegion = null;
            t = skAnim.AnimationState.SetAnimation(0, "SpecialJumpLand", false);
            yield return new WaitUntil(() => t.IsComplete);
            CharacterMovement.enabled = true;
            jump.startEffect = null;
            jump.landEffect = landEffect;
        }

        void SpecialJump() // Event
        {
            jump.StartJump(jumpPos, SpecialJumpDegree);
        }
        
        /// <summary>
        /// Leaps to the room corner opposite the boss, 4 units inside the walls. For example, with
        /// corners at ±20 and the boss at (-5, 0, 3) it lands at (16, 0, -16), then runs to (-16,
        /// 0, 0) and on to (16, 0, 16), with each leg capped at 2 s.
        /// </summary>
        IEnumerator Charge_Enter()
        {
            PathFindType = PathFindTypes.None;
            float x = transform.position.x < 0 ? room.maxCorner.x - 4 : room.minCorner.x + 4;
            float z = transform.position.z < 0 ? room.maxCorner.z - 4 : room.minCorner.z + 4;
            jumpPos = room.ClampRoomPos(new Vector3(x, 0, z));
            specialJumpCoroutine = StartCoroutine(SpecialJumpCoroutine());
            yield return specialJumpCoroutine;

            var state = GetChargeState();
            // IsReallyStrong fires one vertical missile at the start of each leg and always adds
            // the tail shot and missile pod animations; otherwise only the drawn add-on plays.
            if (IsReallyStrong())
            {
                verticalMissileTrigger.shotNum = 1;
                missileTrigger.shotPoint = missilePoints[0];
            }
            if (IsReallyStrong() || state == EnemyStates.TailShot)
            {
                // Queued on track 1 after chargeTailShotDelay; its TailShotStart event fires the
                // whip trigger while the boss runs.
                skAnim.AnimationState.AddAnimation(1, "TailShot", false, chargeTailShotDelay);
            }
            if (!IsReallyStrong() && state == EnemyStates.VerticalMissile)
            {
                verticalMissileTrigger.StartShot();
            }
            if (IsReallyStrong() || state == EnemyStates.VerticalMissile)
            {
                skAnim.AnimationState.SetAnimation(4, "VerticalMissileOpen", false);
            }

            FacingMode = FacingMode.MoveDir;
            skAnim.AnimationState.SetAnimation(0, "Move", true).TimeScale = 2.2f;
            for (int i = 0; i < 2; i++)
            {
                if (IsReallyStrong())
                {
                    verticalMissileTrigger.StartShot();
                }
                float targetZ = i == 0 ? 0 : -z;
                float targetX = i == 0 ? -x : x;
                Pathfinder.SetNewDestination(new Vector3(targetX, 0, targetZ));
                fsm.tmpTime = 0;
                yield return new WaitUntil(() => Pathfinder.IsReachedDestination() || fsm.tmpTime > 2);
            }
            
            skAnim.AnimationState.SetAnimation(0, "Idle", true);
            // Clearing track 1 ends any tail shot still playing when the run stops.
            skAnim.AnimationState.SetEmptyAnimation(1, 0);
            if (IsReallyStrong() || state == EnemyStates.VerticalMissile)
            {
                skAnim.AnimationState.SetAnimation(4, "VerticalMissileClose", false);
            }

            lastChargeState = state;
            yield return chargeCooldown.Wait;
            Next();
        }

        /// <summary>
        /// Alternates between TailShot and VerticalMissile across charges; when the previous charge
        /// used neither, Utils.Lottery01 decides.
        /// </summary>
        EnemyStates GetChargeState()
        {
            if (lastChargeState == EnemyStates.TailShot) return EnemyStates.VerticalMissile;
            if (lastChargeState == EnemyStates.VerticalMissile) return EnemyStates.TailShot;
            
            if (!Utils.Lottery01()) return EnemyStates.VerticalMissile;
            return EnemyStates.TailShot;
        }
        
        IEnumerator TailShot_Enter()
        {
            FacingMode = FacingMode.None;
            skAnim.AnimationState.SetAnimation(0, "Idle", true);
            if (NeedDelay(tailShotWait)) yield return tailShotWait.DelayWait;
            var t = skAnim.AnimationState.SetAnimation(1, "TailShot", false);
            yield return new WaitUntil(() => t.IsComplete);
            // Track 1 is mixed back to empty over 0.2 s before the cooldown starts, so the idle
            // pose is restored.
            t = skAnim.AnimationState.SetEmptyAnimation(1, 0.2f);
            yield return new WaitUntil(() => t.IsComplete);
            yield return tailShotWait.CooldownWait;
            Next();
        }

        IEnumerator TailStamp_Enter()
        {
            FacingMode = FacingMode.None;
            // The stamp is skipped when the boss faces +1 within stampEnableDistanceFromEdge of
            // the negative-x wall, or faces -1 near the positive one. For example, with
            // maxCorner.x 20 and a distance of 6 the line is at 14, so facing +1 at x -16 skips.
            float excludeNearLine = room.maxCorner.x - stampEnableDistanceFromEdge;
            if (GetDir() == 1 && transform.position.x < -excludeNearLine ||
                GetDir() == -1 && transform.position.x > excludeNearLine)
            {
                Next();
                // yield break stops this handler after Next has already changed state.
                yield break;
            }
            skAnim.AnimationState.SetAnimation(0, "Idle", true);
            if (NeedDelay(tailStampWait)) yield return tailStampWait.DelayWait;
            tailStampTrigger.ShowRegion();
            var t = skAnim.AnimationState.SetAnimation(0, "TailStamp", false);
            yield return new WaitUntil(() => t.IsComplete);
            yield return tailStampWait.CooldownWait;
            Next();
        }

        /// <summary>
        /// Called from the TailHitGround animation event, so the damage lands when the tail hits
        /// the ground and not when the state starts.
        /// </summary>
        void TailHit() // Event
        {
            tailStampTrigger.StartShot();
        }

        IEnumerator VerticalMissile_Enter()
        {
            // Restored on every entry because an IsReallyStrong Charge sets shotNum to 1.
            verticalMissileTrigger.shotNum = verticalMissileCount;
            FacingMode = FacingMode.Pos;
            skAnim.AnimationState.SetAnimation(0, "Idle", true);
            if (NeedDelay(verticalMissileWait)) yield return verticalMissileWait.DelayWait;
            if (IsReallyStrong())
            {
                // Kept in shoutDistortionCoroutine so Dead_Enter can stop the roar overlay on
                // track 1.
                shoutDistortionCoroutine = StartCoroutine(ShoutDistortion());
            }
            var t = skAnim.AnimationState.SetAnimation(4, "VerticalMissileOpen", false);
            yield return new WaitUntil(() => t.IsComplete);
            // StartShot is yielded, so the pod only closes after the trigger's shooting finishes;
            // OnAttack plays the launch animation for each shot.
            yield return verticalMissileTrigger.StartShot();
            skAnim.AnimationState.SetAnimation(4, "VerticalMissileClose", false);
            yield return verticalMissileWait.CooldownWait;
            Next();
        }
        
        IEnumerator ShoutDistortion()
        {
            var t = skAnim.AnimationState.SetAnimation(1, "ShoutSingle", false);
            yield return new WaitUntil(() => t.IsComplete);
            skAnim.AnimationState.SetAnimation(1, "Shouting", true);
            yield return new WaitForSeconds(0.5f);
            skAnim.AnimationState.SetEmptyAnimation(1, 0);
        }

        IEnumerator Missile_Enter()
        {
            FacingMode = FacingMode.Pos;
            skAnim.AnimationState.SetAnimation(0, "Idle", true);
            if (NeedDelay(missileWait)) yield return missileWait.DelayWait;
            var t = skAnim.AnimationState.SetAnimation(3, "MissileOpen", false);
            yield return new WaitUntil(() => t.IsComplete);
            // Launch points cycle through the first four entries, so the array needs at least four
            // whenever missileCount reaches 4. For example, a count of 6 uses points 0, 1, 2, 3,
            // 0, 1.
            for (int i = 0; i < missileCount; i++)
            {
                missileTrigger.shotPoint = missilePoints[i % 4];
                skAnim.AnimationState.SetAnimation(5, "MissileLaunch", false);
                yield return missileTrigger.StartShot();
            }
            t = skAnim.AnimationState.SetAnimation(3, "MissileClose", false);
            yield return new WaitUntil(() => t.IsComplete);
            yield return missileWait.CooldownWait;
            Next();
        }
        
        
        /// <summary>
        /// A delay runs only when it is non-zero and the previous state was not Ready, unless the
        /// game is in easy mode; after a Ready jump on normal difficulty the attack starts at once.
        /// </summary>
        bool NeedDelay(WaitPair w)
        {
            return w.delay != 0 && (fsm.LastState != EnemyStates.Ready || GameManager.Inst.IsEasy());
        }

        protected override void Face(int x, int z = 0)
        {
            base.Face(x, z);
            // Keeps the sensor eye pointing the way the boss faces, so sensor readings are taken
            // in that direction.
            sensorEye.right = x * Vector3.right;
        }

        /// <summary>
        /// After each attack: return to Ready if the boss has left the room, then roll to walk,
        /// else draw the next attack.
        /// </summary>
        void Next()
        {
            if (room.IsOutsideRoom(transform.position, -roomAdjustOffset))
            {
                fsm.ChangeState(EnemyStates.Ready);
                return;
            }
            if (moveProbability.Decision())
            {
                fsm.ChangeState(EnemyStates.Move);
                return;
            }
            NextFsm();
        }

        protected override void NextFsm()
        {
            // Whichever of SequenceJump or TailStamp the base call has just switched to, the other
            // is removed from nextStateList.
            base.NextFsm();
            if (fsm.State == EnemyStates.SequenceJump)
            {
                nextStateList.RemoveAll(s => s == EnemyStates.TailStamp);
            }
            else if (fsm.State == EnemyStates.TailStamp)
            {
                nextStateList.RemoveAll(s => s == EnemyStates.SequenceJump);
            }
        }

        void Dead_Enter()
        {
            // The blown-off sprite is flipped when the boss faces -1 and tinted differently for
            // the strong and normal boss.
            if (GetDir() == -1) blownObjects[0].FlipSprite();
            if (IsStrong)
            {
                blownObjects[0].SetSpriteColor(new Color(0.5754717f, 0.07329121f, 0.07329121f));
            }
            else {
                blownObjects[0].SetSpriteColor(new Color(0.754717f, 0.754717f, 0.754717f));
            }
            SetEmptyAnimations(5);
            // MixDuration 0 makes the death tail pose on track 1 replace the current animation
            // without blending.
            skAnim.AnimationState.SetAnimation(1, "Dead_TailGun", false).MixDuration = 0;
            StopShout();
            whipTrigger.CancelShooting();
            missileTrigger.CancelShooting();
            verticalMissileTrigger.CancelShooting();
            tailStampTrigger.CancelShooting();
            shoutDistortionTrigger.CancelShooting();
            // Stops both tracked coroutines and the jump marker so nothing keeps firing or stays
            // on screen after death.
            this.StopCoroutineNullOK(specialJumpCoroutine);
            this.StopCoroutineNullOK(shoutDistortionCoroutine);
            if (jumpRegion != null) Pool.Effects.Despawn(jumpRegion);
        }

        public override void PlayLastExplosion()
        {
            base.PlayLastExplosion();
            // Darkens the character, then disables CharacterEffect so that look is not changed
            // again.
            CharacterEffect.SetDarken();
            CharacterEffect.enabled = false;
        }

        protected IEnumerator Repeat_Enter()
        {
            // Waits repeatDelay, then jumps straight to repeatState.
            yield return new WaitForSeconds(repeatDelay);
            fsm.ChangeState(repeatState);
        }

        /// <summary>
        /// Maps named Spine events to actions; MoveJump and MoveStop only act while moveEnd is set,
        /// meaning Move_Update has already found the stop condition.
        /// </summary>
        protected virtual void OnEvent(TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.Name == "TailHitGround")
            {
                TailHit();
            }
            else if (e.Data.Name == "TailSwing")
            {
                SoundManager.Inst.PlaySEForce(tailSwingClip);
            }
            else if (e.Data.Name == "SpecialJumpStart")
            {
                SpecialJump();
            }
            else if (e.Data.Name == "TailShotStart")
            {
                // The event's integer picks the whip direction: 1 rotates the shot point to 90
                // degrees on Z and any other value to -90.
                whipTrigger.shotPoint.SetLocalEulerAnglesZ(e.Int == 1 ? 90 : -90);
                whipTrigger.StartShot();
            }
            else if (e.Data.Name == "MoveJump")
            {
                if (moveEnd)
                {
                    isMoveEndJump = true;
                    fsm.ChangeState(EnemyStates.MoveStop);
                }
            }
            else if (e.Data.Name == "MoveStop")
            {
                if (moveEnd)
                {
                    isMoveEndJump = false;
                    fsm.ChangeState(EnemyStates.MoveStop);
                }
            }
            else if (e.Data.Name == "JumpStart")
            {
                // Every Ready and SequenceJump jump launches here with sequenceJumpDegree toward
                // the jumpPos set by that state.
                jump.StartJump(jumpPos, sequenceJumpDegree);
            }
        }

        public override float GetInitCameraStayDuration()
        {
            return 1.2f;
        }

        /// <summary>
        /// Called through IAttackReaction by the vertical missile trigger, so every launch plays
        /// the launch animation on track 5.
        /// </summary>
        public void OnAttack(EnemyGunTrigger trigger)
        {
            skAnim.AnimationState.SetAnimation(5, "VerticalMissileLaunch", false);
        }

        public void OnAttackEnd(EnemyGunTrigger trigger)
        {
        }
    }
}
