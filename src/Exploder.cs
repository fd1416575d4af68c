/*
 * A ground enemy that wanders between random room points until its sensor sees the player. It then
 * sets its bomb, runs at the player and kills itself within explodeDistance. isAware marks whether
 * the bomb was set, and it decides how death plays out. If aware, the enemy leaps at the player
 * with "DeadExplode", and the "Explosion" event spawns the blast, triggers the kill skill and
 * darkens it. If not, it darkens at once and plays a normal death. The kill skill and dead effect
 * are held back for aware deaths so they happen at the blast. Reviving clears the awareness and
 * sends it straight back to setting the bomb.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
    public class Exploder : Enemy
    {
        [SerializeField] private float deadForce = 20f;
        [SerializeField] private float deadImpactFallOff = 5f;
        [SerializeField] private float jumpForce = 20f;
        [SerializeField] private float jumpImapctFallOff = 5f;
        [SerializeField] private EffectDefine explodeEffect;
        [SerializeField] private float idleDuration;
        [SerializeField] private float explodeDistance;
        [SerializeField] private float moveSpeedHigh;
        [SerializeField] private float sightAngle;
        [SerializeField] private float moveMaxDuration;
        [SerializeField] private Transform explodePoint;
        [SerializeField] private bool isStrong;
        [SerializeField] private float[] explodeScale;
        [SerializeField, Header("MidBoss")] private GameObject touchDamage;

        private Sensor sensor;
        private Vector3 lastMoveDir = Vector3.zero;
        private bool isAware;
        private bool isSelfKill;
        private bool isReviving;

        protected override void Awake()
        {
            base.Awake();
            sensor = GetComponent<Sensor>();
            // The sensor measures from center and is set up with raycast and angle checks, which
            // IsInSight reads.
            sensor.Init(center, new SensorSetting()
            {
                useRaycast = true,
                useAngle = true,
            });
        }

        private void Init_Enter()
        {
            skAnim.SetSkinAndApply(skAnim.skeleton.Data.FindSkin(isStrong ? "Lv2" : "Lv1"));
            skAnim.AnimationState.Event += OnEvent;
            FacingMode = FacingMode.MoveDir;
            fsm.ChangeState(EnemyStates.Move);
        }

        private void Idle_Enter()
        {
            skAnim.AnimationState.SetAnimation(0, "Idle", true);
            Pathfinder.Stop();
            IsMoveToPlayer = false;
        }

        private void Idle_Update()
        {
            if (IsInSight())
            {
                fsm.ChangeState(EnemyStates.Ready);
                return;
            }
            else if (fsm.tmpTime >= idleDuration)
            {
                fsm.ChangeState(EnemyStates.Move);
            }
        }

        /// <summary>
        /// 거리가 아닌 시야에 플레이어가 보이는지로 판단.
        /// </summary>
        /// <returns></returns>
        private bool IsInSight()
        {
            // Needs both an unblocked ray to the player and an angle within sightAngle, so a
            // nearby player behind a wall or outside the view cone is not seen.
            return sensor.RayHitted && sensor.Angle <= sightAngle;
        }

        private void Move_Enter()
        {
            skAnim.AnimationState.SetAnimation(0, "Move", true);
            // Each time Move is entered, the enemy heads to a new random room position.
            Pathfinder.SetNewDestination(SingletonMonoBehaviour<PlayingManager>.Inst.Room.GetRandomRoomPos(0));
        }

        private void Move_Update()
        {
            if (IsInSight())
            {
                fsm.ChangeState(EnemyStates.Ready);
                return;
            }
            else if (Pathfinder.IsReachedDestination() || fsm.tmpTime >= moveMaxDuration)
            {
                fsm.ChangeState(EnemyStates.Idle);
            }
        }

        private IEnumerator Ready_Enter()
        {
            // isAware is set before the "BombSet" animation, so dying during the animation already
            // takes the explode path.
            isAware = true;
            IsMoveToPlayer = false;
            PathFindType = PathFindTypes.CurrentPos;
            var t = skAnim.AnimationState.SetAnimation(0, "BombSet", false);
            // Run starts only after "BombSet" has finished.
            yield return new WaitUntil(() => t.IsComplete);
            fsm.ChangeState(EnemyStates.Run);
        }

        private void Run_Enter()
        {
            CharacterMovement.MovementSpeed = moveSpeedHigh;
            IsMoveToPlayer = true;
            skAnim.AnimationState.SetAnimation(0, "Run", true);
        }

        private void Run_Update()
        {
            // Uses the full 3D distance; once the player is within explodeDistance, the enemy
            // flags a self-kill and kills itself.
            if (Vector3.Distance(player.transform.position, transform.position) <= explodeDistance)
            {
                isSelfKill = true;
                Kill();
            }
        }

        protected override void OnDamage(HitInfo hitInfo, int damage)
        {
            base.OnDamage(hitInfo, damage);
            // Hits while dead or reviving only go through the base handling. An unaware enemy that
            // gets hit sets its bomb right away. An aware one just loses its momentum.
            if (IsDead() || isReviving)
                return;
            if (!isAware)
            {
                fsm.ChangeState(EnemyStates.Ready);
                return;
            }
            CharacterMovement.StopMovementNoInertia();
        }

        private void Dead_Enter()
        {
            if (isAware)
            {
                // Clears any earlier impact, then throws the body toward the player with
                // jumpForce, using jumpImapctFallOff as the falloff; lastMoveDir is kept for the
                // later "DeadBlow" push.
                FaceToPlayer();
                lastMoveDir = (player.transform.position - transform.position).normalized;
                skAnim.AnimationState.SetAnimation(0, "DeadExplode", false);
                Controller.ResetImpact();
                Controller.ImpactFalloff = jumpImapctFallOff;
                Controller.Impact(lastMoveDir, jumpForce);
            }
            else
            {
                base.DeadDarken();
                skAnim.AnimationState.SetAnimation(0, "Dead", false);
            }
        }

        protected override void DeadDarken()
        {
            // 죽을때 Darken하는게 연출결과 자연스러움.
        }

        private void OnEvent(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.Name == "DeadBlow")
            {
                Controller.ImpactFalloff = deadImpactFallOff;
                // Pushes away from the last leap direction, or along the damage direction when
                // lastMoveDir is zero, as after an unaware death or a revive.
                Controller.Impact(lastMoveDir == Vector3.zero ? GetDamageDir() : -lastMoveDir, deadForce);
            }
            else if (e.Data.Name == "Explosion")
            {
                Explosion();
            }
        }

        protected override void ExecuteKillEnemySKill()
        {
            if (!isAware)
            {
                base.ExecuteKillEnemySKill();
            }
        }

        protected override void PlayDeadEffect()
        {
            if (!isAware)
            {
                base.PlayDeadEffect();
            }
        }

        protected override float GetDeadHitStopDuration()
        {
            // A self-inflicted kill uses no hit stop; other kills use the shared enemy duration.
            return isSelfKill ? 0 : Consts.enemyDeadHitStopDuration;
        }

        private void Explosion()
        {
            var pos = explodePoint.position;
            // The effect is placed at y 0.1, just above the floor, whatever the height of
            // explodePoint.
            pos.y = 0.1f;
            var eff = explodeEffect.Play(pos, Vector3.forward);
            // explodeScale needs two entries: index 1 for the strong variant and index 0 for the
            // other.
            eff.transform.localScale = Vector3.one * explodeScale[isStrong ? 1 : 0];
            skAnim.AnimationState.SetAnimation(0, "Dead", false);
            if (isAware)
            {
                base.ExecuteKillEnemySKill();
            }
            base.DeadDarken();
        }

        #region ▣ Revive

        private IEnumerator Revive_Enter()
        {
            // Clearing lastMoveDir and isAware means a later death takes the unaware path until
            // the bomb is set again.
            lastMoveDir = Vector3.zero;
            isAware = false;
            IsMoveToPlayer = false;
            isReviving = true;
            Pathfinder.Stop();
            FacingMode = FacingMode.None;
            // touchDamage is off while the "Revive" animation plays and back on afterwards, so it
            // must be assigned. The revived enemy goes straight to Ready.
            touchDamage.SetActive(false);
            var t = skAnim.AnimationState.SetAnimation(0, "Revive", false);
            yield return new WaitUntil(() => t.IsComplete);
            isReviving = false;
            FacingMode = FacingMode.MoveDir;
            touchDamage.SetActive(true);
            fsm.ChangeState(EnemyStates.Ready);
        }

        #endregion
    }
}
