/*
 * A drone enemy that circles the player and attacks with either a sweeping laser or a multi-gun
 * barrage, chosen by Init. Its state handlers form a loop: Init goes to Move, Move flies toward a
 * point near the player and drops to Idle on arrival, and Idle waits and returns to Move with a
 * fresh destination. moveTime grows only during Move and is not reset by Idle, so once it passes
 * moveDuration the funnel switches to Laser or Shot. Both attacks zero moveTime and return to
 * Move: Laser at the end of its coroutine, Shot when the gun trigger calls OnAttackEnd. isAim is
 * shared between Update and the states: Laser turns it off and Move_Enter turns it back on.
 */
using DG.Tweening;
using Spine;
using System.Collections;
using UnityEngine;
using static UnityEngine.UI.Image;

namespace Alvimex
{
    public class Funnel : Enemy, IAttackReaction
    {
        /// <summary>
        /// None is the unset value; Init treats anything other than Laser, including None, as
        /// Barrage.
        /// </summary>
        public enum FunnelType
        {
            None,
            Laser,
            Barrage,
        }
        /// <summary>
        /// Gates the per-frame Aim in Update; false while the laser steers aimDirection itself.
        /// </summary>
        private bool isAim = true;
        [SerializeField] private AudioClip initClip;
        [SerializeField] private Transform colAxis;
        [SerializeField] private float launchInvincibleDuration;

        [Header("Idle")]
        [SerializeField] private float idleDuration;

        [Header("Move")]
        [SerializeField] private float moveDuration;
        [SerializeField] private float distanceFromPlayer;
        [SerializeField] private float reachDistance;
        [SerializeField] private float moveSpeed;
        [SerializeField] private float minMoveDistance;
        /// <summary>
        /// World-space target for Move; its y is kept equal to the funnel's own height.
        /// </summary>
        private Vector3 destination;
        /// <summary>
        /// Seconds spent in Move since the last attack, summed across Move and Idle cycles.
        /// </summary>
        private float moveTime;

        [Header("Gun")]
        [SerializeField] private Transform aimDirection;

        [Header("Laser")]
        [SerializeField] private float laserRotationAcceleration;
        [SerializeField] private float laserDuration;
        [SerializeField] private float laserCooldown;
        [SerializeField] private float laserSpeedMax;
        [SerializeField] private EnemyLaserTrigger laserTrigger;

        [Header("Shot")]
        [SerializeField] private EnemyMultiGunTrigger multiGunTrigger;

        [Header("Debug")]
        [SerializeField] private FunnelType debugType;
        /// <summary>
        /// Attack style, set by Init; selects the Laser or Shot state when the move timer runs out.
        /// </summary>
        private FunnelType type;


        protected override void Awake()
        {
            base.Awake();
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(initClip);
            multiGunTrigger.attackReaction = this;
            // A non-None debugType lets a funnel placed directly in a scene pick its attack
            // without a launcher calling Init.
            if(debugType != FunnelType.None)
            {
                Init(debugType);
            }

            // The funnel cannot be hit for launchInvincibleDuration seconds after spawning, then
            // hitting is switched back on.
            ToggleHitter(false);
            this.InvokeDelayTime(launchInvincibleDuration, () => 
            {
                ToggleHitter(true);
            });
        }
        /// <summary>
        /// Loops the matching Spine animation on track 0 and records the type for Move_Update.
        /// </summary>
        public void Init(FunnelType type)
        {
            this.type = type;
            if (type == FunnelType.Laser)
            {
                skAnim.AnimationState.SetAnimation(0, "Laser", true);
            }
            else
            {
                skAnim.AnimationState.SetAnimation(0, "Barrage", true);
            }
        }
        private void Init_Enter()
        {
            fsm.ChangeState(EnemyStates.Move);
        }
        protected override void Update()
        {
            base.Update();
            if (isAim)
            {
                Aim();
            }
            // Runs every frame, even while isAim is off, so colAxis keeps turning about Y with the
            // negated aim angle during the laser sweep as well.
            colAxis.SetEulerAnglesY(-aimDirection.eulerAngles.z);
        }
        /// <summary>
        /// Aims in screen space by projecting the gun position and the target through the camera,
        /// then turning toward the target by at most aimSpeed * deltaTime radians per frame. With
        /// aimSpeed 10 at 60 fps that is about 0.17 rad, roughly 9.5 degrees a frame.
        /// </summary>
        protected void Aim(bool prediction = false, float aimSpeed = 10f)
        {
            Vector3 to;
            Camera cam = SingletonMonoBehaviour<CameraManager>.Inst.Camera;
            Vector3 start = cam.WorldToScreenPoint(aimDirection.position);

            // Prediction leads the target from the player's velocity and the gun's projectile
            // speed; Update calls Aim without it.
            if (prediction)
            {
                Vector3 dest = cam.WorldToScreenPoint(Utils.GetLinePredictionPos(aimDirection.position, player.center.position, player.GetVelocity(), multiGunTrigger.GetSpeed()));
                to = dest;
            }
            else
            {
                to = cam.WorldToScreenPoint(player.center.position);
            }

            Vector3 way = to - start;
            // Only the direction matters here, because the result is reduced to a signed Z angle
            // on the next line.
            Vector3 realDir = Vector3.RotateTowards(aimDirection.right, way, aimSpeed * Time.deltaTime, 1);
            aimDirection.SetLocalEulerAnglesZ(Vector3.SignedAngle(Vector3.right, realDir, Vector3.forward));
        }

        /// <summary>
        /// Aiming resumes on every Move entry, which also restores it after a laser sweep.
        /// </summary>
        private void Move_Enter()
        {
            isAim = true;
            SetNewDestination();
        }
        private void Move_Update()
        {
            moveTime += Time.deltaTime;
            Vector3 dir = destination - transform.position;
            // Zeroing y keeps movement horizontal; the funnel moves moveSpeed units per second
            // toward the destination.
            dir.y = 0f;
            transform.Translate(dir.normalized * moveSpeed * Time.deltaTime, Space.World);
            // The timer check comes before the arrival check, so if both hold in the same frame
            // the attack wins, and the return prevents a second state change.
            if (moveTime > moveDuration)
            {
                if(type == FunnelType.Laser)
                {
                    fsm.ChangeState(EnemyStates.Laser);
                }
                else
                {
                    fsm.ChangeState(EnemyStates.Shot);
                }
                return;
            }
            // Arrival only rests the funnel; moveTime is kept, so the next Move continues the
            // countdown to an attack.
            if (IsReachedDestination())
            {
                fsm.ChangeState(EnemyStates.Idle);
            }
        }

        private IEnumerator Idle_Enter()
        {
            yield return new WaitForSeconds(idleDuration);
            fsm.ChangeState(EnemyStates.Move);
        }

        /// <summary>
        /// Picks a point at distanceFromPlayer from the player in a random direction, clamped into
        /// the room, with up to 5 tries to find one farther than minMoveDistance. If every try is
        /// too close, the last candidate is kept.
        /// </summary>
        private void SetNewDestination()
        {
            for(int i = 0; i < 5; i ++)
            {
                destination = SingletonMonoBehaviour<PlayingManager>.Inst.Room.ClampRoomPos(player.transform.position + (Vector3)Utils.GetInsideUnitCircle().normalized * distanceFromPlayer, 2f);
                destination.y = transform.position.y;
                if (Vector3.Distance(destination, transform.position) > minMoveDistance)
                {
                    break;
                }
            }
        }
        private bool IsReachedDestination()
        {
            return Vector3.Distance(transform.position, destination) < reachDistance;
        }

        private void Shot_Enter()
        {
            multiGunTrigger.StartShot();
        }
        private void Shot_Update()
        {
            multiGunTrigger.CalcShotVector();
        }

        /// <summary>
        /// Replaces normal aiming with an accelerating sweep. The turn speed gains rotationDir *
        /// laserRotationAcceleration per second and is clamped to ±laserSpeedMax degrees per
        /// second. For example, acceleration 90 and max 45 reach the cap after 0.5 s of turning one
        /// way.
        /// </summary>
        private IEnumerator Laser_Enter()
        {
            // Aiming is frozen so the sweep fully controls aimDirection until Move_Enter turns it
            // back on.
            isAim = false;
            Vector3 dir = aimDirection.right;
            laserTrigger.StartShot();
            // The sweep starts only after the trigger's laserDelay, so the beam starts facing
            // where the funnel last aimed.
            yield return new WaitForSeconds(laserTrigger.laserDelay);
            float tmpTime = 0f;
            float speed = 0f;
            while(tmpTime <= laserDuration)
            {
                var rotationDir = Utils.CalcRotationDir(laserTrigger.ShotForward, laserTrigger.ShotPosition, player.center.position);
                // A change of sign in rotationDir brakes the sweep first, so the beam overshoots
                // the player before swinging back.
                speed += rotationDir * laserRotationAcceleration * Time.deltaTime;
                speed = Mathf.Clamp(speed, -laserSpeedMax, laserSpeedMax);
                dir = Quaternion.AngleAxis(speed * Time.deltaTime, -aimDirection.forward) * dir;
                aimDirection.SetLocalEulerAnglesZ(Vector3.SignedAngle(Vector3.right, dir, Vector3.forward));
                tmpTime += Time.deltaTime;
                yield return null;
                // While the game's time scale is zero, this waits without advancing the sweep or
                // its timer.
                while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0())
                {
                    yield return null;
                }
            }
            // Shooting stops, then the funnel holds still for laserCooldown before moving again.
            laserTrigger.CancelShooting();
            yield return new WaitForSeconds(laserCooldown);
            // Resetting the timer gives a full moveDuration of movement before the next attack.
            moveTime = 0f;
            fsm.ChangeState(EnemyStates.Move);
        }

        private void Dead_Enter()
        {
            gameObject.SetActive(false);
        }
        /// <summary>
        /// Besides the base death handling, raises a RefeshEnemyMark system event.
        /// </summary>
        protected override void OnDead()
        {
            base.OnDead();
            KdSubject.Trigger(new SystemEventData(SystemEventTypes.RefeshEnemyMark, null));
        }
        /// <summary>
        /// Unused for funnels; only the end of a volley matters here.
        /// </summary>
        public void OnAttack(EnemyGunTrigger trigger)
        {
        }

        /// <summary>
        /// Called when the multi-gun volley ends, which is the only way out of the Shot state; it
        /// restarts the move timer and returns to Move.
        /// </summary>
        public void OnAttackEnd(EnemyGunTrigger trigger)
        {
            moveTime = 0f;
            fsm.ChangeState(EnemyStates.Move);
        }
    }
}
