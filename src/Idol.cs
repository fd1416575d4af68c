/*
 * Runs a singing enemy through fsm states: Init leads to Idle or Move, Idle sings and charges and
 * then moves to Shot, Shot returns to Move, and Move returns to Idle after three hops. The state
 * coroutines wait on flags that callbacks set. OnEvent sets jumpStop on the Spine "JumpStop" event
 * and fires the gun on "Fire", and the gun trigger calls OnAttackEnd to set attackEnd. The
 * mid-boss variant uses the Lv2 skin, plays an opening Move2, fires two shots on easy, and invokes
 * SingCallback each time it starts singing.
 */
using DG.Tweening;
using Alvimex;
using Spine;
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Alvimex
{
    public class Idol : Enemy, IAttackReaction
    {
        /// <summary>
        /// Init_Enter registers this enemy as the trigger's attackReaction, so the trigger's
        /// OnAttackEnd call releases each wait in Shot_Enter.
        /// </summary>
        [SerializeField] private EnemyWhipGunTrigger whipGunTrigger = null;

        [SerializeField] private GameObject chargeEffect = null;

        /// <summary>
        /// Passed to Utils.Lottery at the end of Init_Enter. A win starts the enemy in Idle, which
        /// leads straight to a shot, and a loss starts it in Move.
        /// </summary>
        [SerializeField] private int firstShotPercent = 0;
        /// <summary>
        /// Number of shots in one Shot state. Shot i plays "Attack" + (i + 1), so animations
        /// Attack1 up to Attack{shotCount} are needed.
        /// </summary>
        [SerializeField] private int shotCount = 0;

        [SerializeField] private float idleDuration = 0;
        [SerializeField] private float initRandomDuration = 0;

        [SerializeField] private float moveSpeed = 0;
        [SerializeField] private float stopDuration = 0;
        /// <summary>
        /// SetDestination chases the player when farther than this, and otherwise looks for a spot
        /// farther from the player.
        /// </summary>
        [SerializeField] private float keepDistance = 0;

        [SerializeField] private bool isMidBoss = false;

        [SerializeField] private Transform shotPont;

        protected float deadForce = 20;
        protected float deadImpactFallOff = 5;

        [SerializeField] BlownObject blowObjectPrefab = null;
        [SerializeField] Sprite blowSprite = null;

        [SerializeField] ParticleSystem onpu = null;

        public UnityAction SingCallback { get; set; }

        /// <summary>
        /// Built once in Init_Enter from stopDuration and reused for the pause after every hop.
        /// </summary>
        WaitForSeconds moveWait;

        bool attackEnd = false;
        bool jumpStop = false;

        /// <summary>
        /// True only during the final shot of a Shot state, so only that shot's Fire event switches
        /// off the charge effect.
        /// </summary>
        bool isLastShot;

        /// <summary>
        /// While alive, aims shotPont at the player's center every frame and keeps the charge
        /// effect 0.1 up and 0.1 toward -z from it.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            
            if (IsDead()) return;

            shotPont.right = player.center.position - shotPont.position;

            chargeEffect.transform.position = shotPont.position + new Vector3(0, 0.1f, -0.1f);
        }

        IEnumerator Init_Enter()
        {
            skAnim.AnimationState.Event += OnEvent;
            whipGunTrigger.attackReaction = this;

            moveWait = new WaitForSeconds(stopDuration);

            // Track 1 loops the blink on top of whatever track 0 plays. Dead_Enter clears it.
            skAnim.AnimationState.SetAnimation(1, "StickEmissionBlink", true);

            if (isMidBoss)
            {
                if (SingletonMonoBehaviour<GameManager>.Inst.IsEasy())
                    shotCount = 2;

                skAnim.SetSkinAndApply(skAnim.skeleton.Data.FindSkin("Lv2"));

                var t = skAnim.AnimationState.SetAnimation(0, "Move2", false);
                // The random delay below starts only after the Move2 intro has finished.
                yield return new WaitUntil(() => t.IsComplete);
            }
            else
            {
                skAnim.AnimationState.SetAnimation(0, "Idle", true);
            }

            yield return new WaitForSeconds(Random.Range(0f, initRandomDuration));

            if (Utils.Lottery(firstShotPercent))
                fsm.ChangeState(EnemyStates.Idle);
            else
                fsm.ChangeState(EnemyStates.Move);
        }

        IEnumerator Idle_Enter()
        {
            if (isMidBoss)
            {
                SingCallback?.Invoke();
            }

            FaceToPlayer();

            onpu.Play();

            // The charge effect stays on through the whole Shot state until the last shot's Fire
            // event, or until Dead_Enter.
            chargeEffect.SetActive(true);

            skAnim.AnimationState.SetAnimation(0, "Sing", true);

            yield return new WaitForSeconds(idleDuration);

            onpu.Stop();

            fsm.ChangeState(EnemyStates.Shot);
        }

        IEnumerator Move_Enter()
        {
            // Plays Move1, Move2 and Move3 in order. Each hop keeps moveSpeed until its
            // animation's JumpStop event, then halts for stopDuration.
            for (int i = 1; i <= 3; i++)
            {
                jumpStop = false;

                FaceToPlayer();

                skAnim.AnimationState.SetAnimation(0, "Move" + i, false);

                CharacterMovement.MovementSpeed = moveSpeed;

                SetDestination();

                yield return new WaitUntil(() => jumpStop);

                CharacterMovement.MovementSpeed = 0;

                yield return moveWait;
            }

            fsm.ChangeState(EnemyStates.Idle);
        }

        /// <summary>
        /// Chases the player when farther than keepDistance. Otherwise it samples up to 10 random
        /// room positions and takes the first one farther from the player than the enemy is now. If
        /// none qualifies, it falls back to the player. Example: with keepDistance 5 and the enemy
        /// 3 from the player, a point 7 from the player is taken and a point 2 from the player is
        /// rejected.
        /// </summary>
        void SetDestination()
        {
            var playerPos = player.transform.position;

            var distance = Vector3.Distance(transform.position, playerPos);
            if (distance > keepDistance)
            {
                Pathfinder.SetNewDestination(playerPos);
                return;
            }

            for (int i = 0; i < 10; i++)
            {
                var pos = PlayingManager.Inst.Room.GetRandomRoomPos();
                if(Vector3.Distance(playerPos, pos) > distance)
                {
                    Pathfinder.SetNewDestination(pos);
                    return;
                }
            }

            Pathfinder.SetNewDestination(playerPos);
        }

        IEnumerator Shot_Enter()
        {
            FacingMode = FacingMode.None;

            IsMoveToPlayer = false;

            // Starts at 1 and is negated after each shot, giving 1, -1, 1, … across one Shot
            // state.
            whipGunTrigger.dir = 1;

            isLastShot = false;

            for (int i = 0; i < shotCount; i++)
            {
                FaceToPlayer();

                skAnim.AnimationState.SetAnimation(0, "Attack" + (i + 1), false);

                 shotPont.right = player.center.position - shotPont.position;

                attackEnd = false;

                isLastShot = ( i == shotCount - 1 );

                // Released by OnAttackEnd from whipGunTrigger, not by the animation finishing.
                yield return new WaitUntil(() => attackEnd);

                whipGunTrigger.dir *= -1;
            }

            fsm.ChangeState(EnemyStates.Move);
        }

        protected virtual void OnEvent(TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.Name == "DeadBlow")
            {
                // On "DeadBlow", pushes the body along GetDamageDir() with deadForce, using
                // deadImpactFallOff as the falloff.
                Controller.ImpactFalloff = deadImpactFallOff;
                Controller.Impact(GetDamageDir(), deadForce);
            }
            else if (e.Data.Name == "Fire")
            {
                whipGunTrigger.StartShot();

                if (isLastShot)
                    chargeEffect.SetActive(false);
            }
            else if(e.Data.Name == "JumpStop")
            {
                jumpStop = true;
            }
        }

        /// <summary>
        /// Turns off the effects, stops movement and any pending shot, plays Dead on track 0 and
        /// clears the blink track. It then spawns a BlownObject at the center with the skeleton's
        /// scale, parented beside this enemy rather than under it.
        /// </summary>
        void Dead_Enter()
        {
            chargeEffect.SetActive(false);
            onpu.gameObject.SetActive(false);

            Controller.SetMovement(Vector3.zero);
            whipGunTrigger.CancelShooting();

            skAnim.AnimationState.SetAnimation(0, "Dead", false);
            skAnim.AnimationState.SetEmptyAnimation(1, 0);

            var blowObject = Instantiate(blowObjectPrefab, center.position, Quaternion.identity, transform.parent);
            blowObject.transform.localScale = skAnim.transform.localScale;
            blowObject.Blow(blowSprite, GetDamageDir());
        }

        public void OnAttack(EnemyGunTrigger trigger)
        {
        }

        public void OnAttackEnd(EnemyGunTrigger trigger)
        {
            attackEnd = true;
        }
    }
}
