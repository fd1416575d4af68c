/*
 * Runs a walking shooter enemy through Move, Ready and Shot states. In Move it walks toward the
 * player for attackDuration plus up to one random second. Ready stops it and waits for a MoveEnd1
 * or MoveEnd2 Spine event to choose which stopping animation to play. Shot plays the shot
 * animation, whose "Shot" event moves the shot point and starts the grenade trigger, then waits
 * cooldown before walking again. Dead_Enter cancels any shooting and knocks the body back.
 */
using System.Collections;
using PathologicalGames;
using Spine;
using UnityEngine;
using UnityEngine.AI;


namespace Alvimex
{
    public class UpperShooter : Enemy
    {
        [SerializeField]
        private float attackDuration;
        [SerializeField]
        private float cooldown;
        [SerializeField]
        private EnemyGrenadeTrigger gunTrigger;
        [SerializeField]
        private Transform shotPoint;
        [SerializeField]
        private Transform shotPointFollower;
        [SerializeField]
        private bool isStrong;
        [SerializeField]
        private float deadForce = 20f;
        [SerializeField]
        private float deadImpactFallOff = 5f;
        private float nextAttackTime;
        private string animName;

        private void Init_Enter()
        {
            skAnim.SetSkinAndApply(skAnim.skeleton.Data.FindSkin(isStrong ? "Lv2" : "Lv1"));
            skAnim.AnimationState.Event += OnAnimationEvent;
            FaceToPlayer();
            FacingMode = FacingMode.MoveDir;
            fsm.ChangeState(EnemyStates.Move);
        }
        private void Move_Enter()
        {
            skAnim.AnimationState.SetAnimation(0, "Move", true);
            PathFindType = PathFindTypes.CurrentPos;
            IsMoveToPlayer = true;
            // With attackDuration 3, the switch to Ready comes between 3 and 4 seconds after
            // entering Move.
            nextAttackTime = attackDuration + Random.Range(0f, 1f);
        }
        private void Move_Update()
        {
            if (fsm.tmpTime >= nextAttackTime)
            {
                fsm.ChangeState(EnemyStates.Ready);
            }
        }
        private IEnumerator Ready_Enter()
        {
            // Cleared so a name from the previous cycle is not reused. The coroutine stays in
            // Ready until OnAnimationEvent sets it, which needs the Move animation, still playing
            // on track 0, to emit one of those events.
            animName = null;
            IsMoveToPlayer = false;
            FacingMode = FacingMode.Pos;
            yield return new WaitUntil(() => animName != null);
            var t = skAnim.AnimationState.SetAnimation(0, animName, false);
            yield return new WaitUntil(() => t.IsComplete);
            fsm.ChangeState(EnemyStates.Shot);
        }
        private IEnumerator Shot_Enter()
        {
            skAnim.AnimationState.SetAnimation(0, "Shot", false);
            yield return new WaitForSeconds(cooldown);
            fsm.ChangeState(EnemyStates.Move);
        }

        private void Dead_Enter()
        {
            skAnim.AnimationState.SetAnimation(0, "Dead", false);
            // Cancels shooting so a trigger started by a "Shot" event does not keep firing after
            // death.
            gunTrigger.CancelShooting();
            FaceToPlayer();
            Controller.ImpactFalloff = deadImpactFallOff;
            Controller.Impact(GetDamageDir(), deadForce);
        }

        private void OnAnimationEvent(TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.Name == "Shot")
            {
                // The shot point is moved through GetCameraPoint(3f) from the follower transform
                // just before the trigger starts.
                shotPoint.position = shotPointFollower.position.GetCameraPoint(3f);
                gunTrigger.StartShot();
            }
            else
            if (fsm.State == EnemyStates.Ready && e.Data.Name == "MoveEnd1")
            {
                animName = "MoveEnd1";
            }
            else
            if (fsm.State == EnemyStates.Ready && e.Data.Name == "MoveEnd2")
            {
                animName = "MoveEnd2";
            }
        }

    }
}
