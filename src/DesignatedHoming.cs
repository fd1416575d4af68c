/*
 * Steers a RayProjectile toward a TargetBase each frame by adding a push toward it to the velocity
 * and capping the length at the current speed. Guidance ramps up over toMaxGuidanceDuration, and
 * speed grows only after the target enters half of detectAngle from forward. A detected target is
 * dropped past half of loseTargetAngle, or when it dies or stops detecting collisions. With
 * enableNullHoming the projectile then keeps steering at the target's last position.
 */
using UnityEngine;

namespace Alvimex
{
    public class DesignatedHoming : MonoBehaviour
    {
        [SerializeField] private int detectAngle = 90;
        [SerializeField] private int loseTargetAngle = 90;
        [SerializeField] private float maxGuidanceIntensity = 5;
        [SerializeField] private float maxSpeed = -1;
        [SerializeField] private float toMaxGuidanceDuration;
        [SerializeField] private float accelerateAfterDetect;
        [SerializeField] private bool isPredict;
        [SerializeField] private bool enableNullHoming;
        [SerializeField] private Vector3 targetOffset;

        protected float guidanceIntensity;
        protected TargetBase target;
        protected bool isTargetDetected;
        protected float speed;
        protected RayProjectile rayProjectile;
        protected Vector3 lastPosition;
        private float tmpTime = 0;

        private void Awake()
        {
            rayProjectile = GetComponent<RayProjectile>();
        }

        public void SetTarget(TargetBase target)
        {
            SetTarget(target, GetComponent<RayProjectile>().bulletSpeed);
        }

        public void SetTarget(TargetBase target, float speed)
        {
            this.target = target;
            // Zero ramp time means full guidance at once; otherwise Update lerps up from zero.
            guidanceIntensity = toMaxGuidanceDuration == 0f ? maxGuidanceIntensity : 0f;
            isTargetDetected = false;
            tmpTime = 0;
            this.speed = speed;
        }

        protected void Update()
        {
            tmpTime += Time.deltaTime;
            if (toMaxGuidanceDuration != 0f)
            {
                // Example: a maximum of 5 over 2 s gives 2.5 after 1 s and stays at 5 from 2 s on.
                guidanceIntensity = Mathf.Lerp(0, maxGuidanceIntensity, tmpTime / toMaxGuidanceDuration);
            }

            if (target != null)
            {
                if (target.IsDead() || !target.IsEnableDetectCollision())
                {
                    SetTargetNull();
                }
            }

            // Before any target has been dropped, lastPosition is still the zero vector.
            if (target == null || rayProjectile.Velocity == Vector3.zero)
            {
                if (enableNullHoming)
                {
                    speed += accelerateAfterDetect * Time.deltaTime;
                    GoToTarget(lastPosition);
                }

                return;
            }

            float dir = Vector3.Angle(transform.forward, GetTargetPos() - transform.position);
            // Integer halving: detectAngle 90 gives 45 degrees either side of forward.
            if (dir <= detectAngle / 2)
            {
                isTargetDetected = true;
            }

            if (isTargetDetected)
            {
                speed += accelerateAfterDetect * Time.deltaTime;
            }

            if (maxSpeed > 0f)
            {
                speed = Mathf.Clamp(speed, 0, maxSpeed);
            }

            // Loss needs a prior detection, so a target never seen inside the cone is still
            // chased, only without acceleration.
            if (isTargetDetected && dir >= loseTargetAngle / 2)
            {
                SetTargetNull();
                return;
            }

            GoToTarget(GetTargetPos());
        }

        private void SetTargetNull()
        {
            lastPosition = GetTargetPos();
            target = null;
        }

        protected virtual Vector3 GetTargetPos()
        {
            return target.center.position + targetOffset;
        }

        protected virtual void GoToTarget(Vector3 pos)
        {
            Vector3 dir;
            if (isPredict && target != null)
            {
                // Lead point: the time to cover the distance at the current speed, times target
                // velocity; 10 units at speed 20 is 0.5 s, so a target moving 4 per second is led
                // by 2.
                var t = Vector3.Distance(pos, transform.position) / speed;
                var p = pos + target.GetVelocity() * t;

                dir = p - transform.position;
            }
            else
            {
                dir = pos - transform.position;
            }

            var v = dir.normalized * guidanceIntensity * Time.deltaTime;
            // Scaling by 100 before clamping means any sum longer than speed / 100 comes out with
            // a length of exactly speed.
            rayProjectile.Velocity = Vector3.ClampMagnitude((rayProjectile.Velocity + v) * 100f, speed);
        }

        public void SetSpeed(float speed)
        {
            this.speed = speed;
        }

        private void OnDisable()
        {
            // A reused projectile starts without a target until SetTarget runs again.
            target = null;
        }
    }
}
