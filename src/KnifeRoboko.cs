/*
 * Runs a knife melee enemy. Move approaches with the knife walk loop and switches to Melee when
 * CanSwing passes. At Veteran level or above, it may instead throw a knife through Grenade, within
 * range, on a cooldown, by lottery, and up to grenadeMax times. Melee, Grenade and Stun each play
 * one animation on track 0 and then return to Move. The hitbox and the throw are fired from Spine
 * events in OnEvent.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class KnifeRoboko : MeleeRoboko
    {
        [HeaderAttribute("Grenade")]
        [SerializeField] private EnemyGrenadeTrigger grenadeTrigger;
        [SerializeField] private float grenadeDistance;
        [SerializeField] private float grenadeCooldown;
        [SerializeField] private int grenadeProbability;
        [SerializeField] private int grenadeMax;

        /// <summary>
        /// Counts successful throws over the enemy's life. It is never reset, so grenadeMax caps
        /// the total number of throws.
        /// </summary>
        private int grenadeCount;
        /// <summary>
        /// An absolute Time.time deadline. It starts at 0, so the first in-range check is not
        /// delayed.
        /// </summary>
        private float grenadeTmpTime;

        private void Init_Enter()
        {
            FaceToPlayer();
            skAnim.AnimationState.SetAnimation(2, "Equip/Knife", false);
            fsm.ChangeState(EnemyStates.Move);
        }

        private void Move_Enter()
        {
            dir4AnimStr = "/KnifeMove";
            MoveEnter();
        }

        private void Move_Update()
        {
            if (CanSwing())
            {
                fsm.ChangeState(EnemyStates.Melee);
            }
            else
            {
                //投げナイフ
                if (level >= RobokoLevels.Veteran && grenadeCount < grenadeMax && sensor.Distance <= grenadeDistance && grenadeTmpTime <= Time.time)
                {
                    // The cooldown is set before the lottery, so a failed roll also waits the full
                    // cooldown before the next try.
                    grenadeTmpTime = Time.time + grenadeCooldown;

                    if (Utils.Lottery(grenadeProbability))
                    {
                        grenadeCount++;
                        fsm.ChangeState(EnemyStates.Grenade);
                    }
                }
            }
        }

        private void Move_Exit()
        {
            dir4AnimStr = null;
            dir4AnimTimeScale = 1f;
        }

        private IEnumerator Grenade_Enter()
        {
            FacingMode = FacingMode.None;
            IsMoveToPlayer = false;
            CharacterMovement.StopMovementNoInertia();
            // Track 2 holds the equipped knife. It is emptied during the throw animation and
            // restored afterwards.
            skAnim.AnimationState.SetEmptyAnimation(2, 0f);
            var trackEntry = skAnim.AnimationState.SetAnimation(0, "Melee/Throw", false);
            yield return new WaitUntil(() => trackEntry.IsComplete);

            skAnim.AnimationState.SetAnimation(2, "Equip/Knife", false);
            fsm.ChangeState(EnemyStates.Move);
        }

        private IEnumerator Melee_Enter()
        {
            // Facing is locked during the swing so the hitbox direction from GetDir stays fixed.
            // The hitbox itself is spawned by the base class on the "Melee" event.
            FacingMode = FacingMode.None;
            CharacterMovement.MovementSpeed = attackMoveSpeed;
            var trackEntry = skAnim.AnimationState.SetAnimation(0, "Melee/KnifeSwing", false);
            yield return new WaitUntil(() => trackEntry.IsComplete);

            FacingMode = FacingMode.MoveDir;
            fsm.ChangeState(EnemyStates.Move);
        }

        private void Melee_Exit()
        {
            // Drops the reference to the hitbox spawned by MeleeRoboko.Melee once the swing state
            // ends.
            meleeArea = null;
        }

        /// <summary>
        /// Entered from MeleeRoboko.Parried after the parry impact, and waits out the parried
        /// animation.
        /// </summary>
        private IEnumerator Stun_Enter()
        {
            IsMoveToPlayer = false;

            var trackEntry = skAnim.AnimationState.SetAnimation(0, "Melee/Parried", false);
            yield return new WaitUntil(() => trackEntry.IsComplete);

            fsm.ChangeState(EnemyStates.Move);
        }

        private void Dead_Enter()
        {
            Blow();
        }

        protected override void OnEvent(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            // Runs the base handler first, so "DeadBlow" and "Melee" events still work. Only
            // "Throw" is added here.
            base.OnEvent(trackEntry, e);

            if (e.Data.Name == "Throw")
            {
                // Points the trigger along +x or -x according to the current facing before firing.
                grenadeTrigger.transform.right = Vector3.right * GetDir();
                grenadeTrigger.StartShot();
            }
        }
    }
}
