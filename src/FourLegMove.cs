/*
 * Drives the boss's walking as its own state machine (Stop, Moving, DirChanging, WantToStop),
 * ticked from this component's Update. The walk direction is the player's bearing bucketed into a
 * DirCross, and Spine animations are picked by name from it: Move_X loops, Move_XY turns and
 * Stop_X. Turns and stops wait for the Spine MoveEnd event so they begin at a stride boundary,
 * while footstep events play landing effects at the leg points. FourLegBoss starts it with
 * SetMoveEnter, stops it with ChangeState(WantToStop) and GetState polling, and freezes it with
 * OnDead.
 */
using DG.Tweening;
using MonsterLove.StateMachine;
using Spine;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Event = Spine.Event;

namespace Alvimex
{
    public class FourLegMove : MonoBehaviour
    {
        [SerializeField] private SkeletonAnimation skAnim;
        [SerializeField] private Transform[] legPoints;
        [SerializeField] private EffectDefine moveLand;

        private Player player;
        private KdCharacterMovement characterMovement;
        private TopDownController3D controller;

        private StateMachine<FourLegMoveStates, Driver> fsm;

        void Awake()
        {
            player = SingletonMonoBehaviour<PlayingManager>.Inst.Player;
            characterMovement = GetComponent<KdCharacterMovement>();
            controller = GetComponent<TopDownController3D>();

            fsm = new StateMachine<FourLegMoveStates, Driver>(this);
            fsm.ChangeState(FourLegMoveStates.Stop);
            skAnim.AnimationState.Event += OnEvent;
        }

        void Update()
        {
            // tmpTime builds up here and is read by WantToStop_Enter's 2-second fallback.
            fsm.tmpTime += Time.deltaTime;
            fsm.Driver.Update.Invoke();
        }

        public void ChangeState(FourLegMoveStates state)
        {
            fsm.ChangeState(state);
        }

        public FourLegMoveStates GetState()
        {
            return fsm.State;
        }

        /// <summary>
        /// Current walking direction used by the animations and SetMovement; it lags the player's
        /// bearing until a turn completes.
        /// </summary>
        DirCross tmpCross;

        public void SetMoveEnter()
        {
            // Ignored unless stopped, so repeated calls do not restart the walk.
            if (fsm.State == FourLegMoveStates.Stop)
            {
                tmpCross = GetCross();
                skAnim.AnimationState.SetAnimation(0, "Move/Move_" + tmpCross.FastToString(), true);
                fsm.ChangeState(FourLegMoveStates.Moving);
            }
        }

        public void OnDead()
        {
            fsm.ChangeState(FourLegMoveStates.Stop);
            fsm.isLocked = true;
        }

        DirCross GetCross()
        {
            // Signed angle around up from world forward to the player, bucketed into a DirCross by
            // Utils.GetCross.
            return Utils.GetCross(Vector3.SignedAngle(Vector3.forward, player.transform.position - transform.position, Vector3.up));
        }

        float GetTrackTime(DirCross from, DirCross to)
        {
            // Start time for the new loop after E-N and W-S turns: turning E to N starts Move_N
            // 0.668 seconds in, and every other turn starts at 0.
            const float doubleTurnDur = 0.668f;
            if (from == DirCross.E && to == DirCross.N) return doubleTurnDur;
            if (from == DirCross.N && to == DirCross.E) return doubleTurnDur;
            if (from == DirCross.W && to == DirCross.S) return doubleTurnDur;
            if (from == DirCross.S && to == DirCross.W) return doubleTurnDur;
            return 0;
        }

        void Moving_Update()
        {
            characterMovement.SetMovement(Consts.crossDirXYs[(int)tmpCross]);

            if (tmpCross != GetCross())
            {
                // moveAnimEnd is cleared so DirChanging waits for the next MoveEnd, not one left
                // from an earlier stride.
                moveAnimEnd = false;
                fsm.ChangeState(FourLegMoveStates.DirChanging);
            }
        }

        bool moveAnimEnd;

        IEnumerator DirChanging_Enter()
        {
            yield return new WaitUntil(() => moveAnimEnd);

            var cross = GetCross();
            // The player may have crossed back during the wait, in which case no turn is played.
            if (cross == tmpCross)
            {
                fsm.ChangeState(FourLegMoveStates.Moving);
                yield break;
            }

            // Turn clips are named source then target, e.g. Move_EN; MixDuration 0 snaps to the
            // clip at the stride end.
            var dirChangeTrack = skAnim.AnimationState.SetAnimation(0, "Move/Move_" + tmpCross.FastToString() + cross.FastToString(), false);
            dirChangeTrack.MixDuration = 0;

            var trackTime = 
                GetTrackTime(tmpCross, cross);
            tmpCross = cross;

            // Movement switches to the new direction as the turn starts, not when it ends.
            characterMovement.SetMovement(Consts.crossDirXYs[(int)tmpCross]);

            yield return new WaitUntil(() => dirChangeTrack.IsComplete);
            var moveTrack = skAnim.AnimationState.SetAnimation(0, "Move/Move_" + tmpCross.FastToString(), true);
            moveTrack.TrackTime = trackTime;

            fsm.ChangeState(FourLegMoveStates.Moving);
        }

        IEnumerator WantToStop_Enter()
        {
            moveAnimEnd = false;
            // Waits for a stride end or for the fsm timer to reach 2, so a missing MoveEnd cannot
            // hold the stop forever.
            yield return new WaitUntil(() => moveAnimEnd || fsm.tmpTime >= 2);

            var t = skAnim.AnimationState.SetAnimation(0, "Move/Stop_" + tmpCross.FastToString(), false);
            t.MixDuration = 0;
            yield return new WaitUntil(() => t.IsComplete);

            // Both the movement component and the controller are zeroed so no leftover velocity
            // carries into Stop.
            characterMovement.StopMovement();
            controller.SetMovement(Vector3.zero);

            fsm.ChangeState(FourLegMoveStates.Stop);
        }

        void Stop_Enter()
        {
        }

        protected virtual void OnEvent(TrackEntry trackEntry, Event e)
        {
            if (e.Data.Name == "MoveEnd")
            {
                moveAnimEnd = true;
            }
            else if (e.Data.Name == "MoveLand_L")
            {
                // Each footstep event lands two legs: the first with sound and a random 0.7 to 1
                // argument, the second muted. The left event uses leg points 0 and 3 and the right
                // uses 1 and 2, so legPoints needs four entries.
                moveLand.IsMute = false;
                moveLand.Play(legPoints[0].position, Vector3.forward, 0.5f, UnityEngine.Random.Range(0.7f, 1f));

                moveLand.IsMute = true;
                moveLand.Play(legPoints[3].position, Vector3.forward);
            }
            else if (e.Data.Name == "MoveLand_R")
            {
                moveLand.IsMute = false;
                moveLand.Play(legPoints[1].position, Vector3.forward, 0.5f, UnityEngine.Random.Range(0.7f, 1f));

                moveLand.IsMute = true;
                moveLand.Play(legPoints[2].position, Vector3.forward);
            }
        }
    }
}
