/*
 * A wheeled ground enemy that chases the player by giving Pathfinder the player's position as its
 * destination every frame. Init_Enter waits for its "Init" animation before moving. When the
 * player raises a Lightning or InstantHpDamaged event, OnTrigger moves it into Ready: it stops,
 * drops the tyre track, plays "Jump" twice in a row, then resumes the chase. On death it throws
 * its deadPart along the damage direction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
    public class FireRun : Enemy
    {
        [SerializeField] private bool isStrong;
        [SerializeField] private ParticleSystem walkParticle;
        [SerializeField] private DeadPart deadPart;

        private IEnumerator Init_Enter()
        {
            skAnim.SetSkinAndApply(skAnim.skeleton.Data.FindSkin(isStrong ? "Lv2" : "Lv1"));
            FaceToPlayer();
            var t = skAnim.AnimationState.SetAnimation(0, "Init", false);
            yield return new WaitUntil(() => t.IsComplete);
            walkParticle.Play();
            fsm.ChangeState(EnemyStates.Move);
        }

        private void Move_Enter()
        {
            FacingMode = FacingMode.MoveDir;
            skAnim.AnimationState.SetAnimation(0, "Move", true);
            skAnim.AnimationState.SetAnimation(1, "Tire", true);
        }

        protected void Move_Update()
        {
            // The walk particle is turned to point along the current velocity so its trail follows
            // the movement.
            walkParticle.transform.forward = Controller.Velocity;
            Pathfinder.SetNewDestination(player.transform.position);
        }

        private IEnumerator Ready_Enter()
        {
            Pathfinder.Stop();
            CharacterMovement.StopMovementNoInertia();
            FaceToPlayer();
            FacingMode = FacingMode.None;
            // Clearing track 1 stops the "Tire" loop during the jumps; it is set again before the
            // chase resumes.
            skAnim.AnimationState.SetEmptyAnimation(1, 0);
            walkParticle.Stop();
            var t = skAnim.AnimationState.SetAnimation(0, "Jump", false);
            yield return new WaitUntil(() => t.IsComplete);
            // Sets "Jump" again after the first one finishes, so it plays twice before the enemy
            // moves.
            t = skAnim.AnimationState.SetAnimation(0, "Jump", false);
            yield return new WaitUntil(() => t.IsComplete);
            walkParticle.Play();
            skAnim.AnimationState.SetAnimation(1, "Tire", true);
            fsm.ChangeState(EnemyStates.Move);
        }

        private void Dead_Enter()
        {
            deadPart.Blow(GetDamageDir());
            walkParticle.Stop();
            skAnim.AnimationState.SetAnimation(0, "Dead", false);
            skAnim.AnimationState.SetEmptyAnimation(1, 0);
        }

        public override void OnTrigger(PlayerEventData eventData)
        {
            base.OnTrigger(eventData);
            // Only these two player event types interrupt the chase; any other event gets only the
            // base handling.
            if (eventData.eventType == PlayerEventTypes.Lightning || eventData.eventType == PlayerEventTypes.InstantHpDamaged)
            {
                fsm.ChangeState(EnemyStates.Ready);
            }
        }
    }
}
