/*
 * Handles the enemy's dash as a coroutine. Dash stops any running dash, waits dashReadyWait, and
 * then pushes the enemy with Controller.AddForce every frame until CheckDashEnd reports that it is
 * done. A normal dash charges at the player's starting position. A cross dash goes sideways past
 * the player, choosing the side away from nearby obstacles. Trail ghosts appear at the start, and
 * after Cancel, Update fades them out over ghostDisableTime. Callers must set DashStartDistance,
 * because it normalizes the sensor distance fed to dashCurve. They can listen through OnDashStart
 * and OnDashEnd.
 */
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Alvimex
{
    public class RobokoDash : MonoBehaviour
    {
        public float DashStartDistance { get; set; }

        public UnityAction OnDashEnd { get; set; }
        public UnityAction OnDashStart { get; set; }


        [SerializeField] private SkeletonAnimation skAnim;
        [SerializeField] private Waiter dashReadyWait;
        [SerializeField] private float dashForce;
        [SerializeField] private float dashSwingDistance;
        [SerializeField] private float dashMaxDuration;
        [SerializeField] private AnimationCurve dashCurve;
        [SerializeField] private EffectDefine dashEffect;
        [SerializeField] private bool isCrossDash;
        [SerializeField] private bool isHomingDash;
        [SerializeField] private GameObject ghost;
        [SerializeField] private TrailRenderer[] ghosts;
        [SerializeField] private float nZ;
        [SerializeField] private float sZ;
        [SerializeField] private float ghostDisableTime = 0.5f;

        private Enemy roboko;
        private Sensor sensor;
        private Player player;
        private Coroutine dashCoroutine;
        /// <summary>
        /// Built only for cross dashes. It is used to probe whether the chosen side is blocked.
        /// </summary>
        private LayerMask crossDashMask;
        private float tmpTime;
        private bool isGhostDisableRequest;


        private void Awake()
        {
            player = PlayingManager.Inst.Player;
            roboko = GetComponent<Enemy>();
            sensor = GetComponent<Sensor>();

            ghost.gameObject.SetActive(false);
            if (isCrossDash)
            {
                crossDashMask = LayerMask.GetMask("Obstacles", "PlatformWall", "LowObject", "Enemies");
            }
        }

        private void Update()
        {
            // Fades the trail colours from white to clear. With ghostDisableTime 0.5, they are
            // half faded after 0.25 seconds, after which the ghost is hidden and the timer resets.
            if (isGhostDisableRequest)
            {
                tmpTime += Time.deltaTime;
                foreach (var item in ghosts)
                {
                    item.startColor = item.endColor = Color.Lerp(Color.white, Color.clear, tmpTime / ghostDisableTime);
                }

                if (tmpTime >= ghostDisableTime)
                {
                    ghost.SetActive(false);
                    isGhostDisableRequest = false;
                    tmpTime = 0;
                }
            }
        }

        /// <summary>
        /// 突進
        /// </summary>
        public Coroutine Dash()
        {
            this.StopCoroutineNullOK(dashCoroutine);
            dashCoroutine = StartCoroutine(DashCoroutine());
            return dashCoroutine;
        }


        /// <summary>
        /// 突進
        /// </summary>
        private IEnumerator DashCoroutine()
        {
            //準備
            roboko.IsMoveToPlayer = false;
            roboko.FacingMode = FacingMode.Pos;
            // During the wind-up, the enemy keeps turning to face the player. Facing is then
            // locked for the dash itself.
            yield return dashReadyWait.Wait;

            //実行
            roboko.FacingMode = FacingMode.None;
            roboko.Character.MovementState.ChangeState(KdMovementStates.Dashing);

            // A mix duration of 0 makes the dash pose snap in with no blend.
            skAnim.AnimationState.SetAnimation(0, roboko.GetDir4().Normalize().FastToString() + "/Dash", false).MixDuration = 0;
            var dir = GetDir();
            var end = GetEndPosition(dir);
            // This large seed makes the first distance difference negative, so the dash cannot end
            // on its first frame for moving away.
            var tmpDistance = 999999f;
            var evaluate = 1f;
            var tmpTime = 0f;
            ghost.SetActive(true);
            // The ghost's depth offset depends on whether the dash faces NE (nZ) or any other
            // direction (sZ).
            ghost.transform.SetLocalPositionZ(roboko.GetDir4().Normalize() == Dir4.NE ? nZ : sZ);
            foreach (var item in ghosts)
            {
                item.startColor = item.endColor = Color.white;
            }
            OnDashStart?.Invoke();
            dashEffect.Play(roboko.center.position, -dir);
            while (true)
            {
                var distance = Vector3.Distance(end, transform.position);

                if (CheckDashEnd(distance - tmpDistance, tmpTime))
                {
                    break;
                }

                var tmpEvaluate = dashCurve.Evaluate(sensor.Distance / DashStartDistance);
                // The curve factor can only fall during a dash. Drawing closer can slow the push,
                // but moving away never raises it again.
                if (evaluate > tmpEvaluate)
                {
                    evaluate = tmpEvaluate;
                }

                // A homing dash recomputes the direction every frame. Otherwise the direction
                // captured at the start is kept.
                roboko.Controller.AddForce((isHomingDash ? GetDir() : dir) * dashForce * evaluate * Time.deltaTime);

                tmpDistance = distance;
                tmpTime += Time.deltaTime;

                yield return null;

                // Frames at time scale 0 are skipped without advancing tmpTime, so a pause does
                // not use up dashMaxDuration.
                while (TimeManager.Inst.IsTimeScale0())
                {
                    yield return null;
                }
            }

            Cancel();
            OnDashEnd?.Invoke();
        }


        private bool CheckDashEnd(float distanceDeffrence, float time)
        {
            // The dash ends when the enemy hits a side, when the distance to the end grows (for
            // example, from 3.0 to 3.1 gives +0.1, meaning it has passed the end), or when
            // dashMaxDuration is reached.
            if (roboko.Controller.CollidingSides() || distanceDeffrence > 0 || time >= dashMaxDuration) return true;

            // A normal dash also stops within dashSwingDistance of the player. A cross dash
            // ignores that check.
            return !isCrossDash && (sensor.Distance <= dashSwingDistance);
        }

        private Vector3 GetDir()
        {
            var dir = (player.transform.GetXZPosition() - transform.GetXZPosition()).normalized;
            if (!isCrossDash)
            {
                return dir;
            }
            else
            {
                //クロスダッシュ
                var cross = Vector3.Cross(dir, Vector3.up);
                // If the ray finds an obstacle on that side within dashSwingDistance, the dash
                // goes the opposite way.
                if (Physics.Raycast(transform.position + Vector3.up * 0.1f, cross, dashSwingDistance, crossDashMask))
                {
                    return -cross;
                }

                return cross;
            }
        }

        private Vector3 GetEndPosition(Vector3 dir)
        {
            if (isCrossDash)
            {
                return transform.position + dir * dashSwingDistance;
            }
            else
            {
                // The player's position is captured once when the dash starts, so a moving player
                // does not shift the end point.
                return player.transform.GetXZPosition();
            }
        }

        public void Cancel()
        {
            // Starts the ghost fade in Update and stops the dash coroutine. Calling it when no
            // dash is running is allowed.
            isGhostDisableRequest = true;

            this.StopCoroutineNullOK(dashCoroutine);
        }
    }
}
