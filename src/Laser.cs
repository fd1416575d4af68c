/*
 * A damaging beam that box-casts forward each time Ray runs, stretches a line renderer from the
 * emitter to the first hit, and damages an AttackHitter's target when damage is enabled.
 * StartLaserAnim runs a coroutine that widens or narrows the line while calling Ray every frame,
 * so the beam end and damage keep up during the animation. A four-value state guards against
 * restarting an animation already in progress. Targets hit are recorded in hittedGameObjects,
 * which Update empties every half second, so the same target is struck at most about twice per
 * second.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class Laser : DamageSource
    {
        #region Variables
        [SerializeField]
        private Transform startLaser;
        [SerializeField]
        private Transform endLaser;
        [SerializeField]
        private LineRenderer line;

        public Light startLight;

        /// <summary>
        /// Fraction of LaserWidth used as the box edge; LaserWidth 2 gives a 0.46 box with 0.23
        /// half extents.
        /// </summary>
        private static readonly float colOffset = 0.23f;
        /// <summary>
        /// Width reached by the expand animation before it snaps to LaserWidth.
        /// </summary>
        private static readonly float readyLaserWidth = 0.5f;

        public float LaserWidth { get; set; }
        public Transform RayOffsetCenter { get; set; }

        private float tmpTime;

        private enum States
        {
            Show, Hide, Showing, Hiding
        }

        private States state;
        private Coroutine coroutine;

        private bool enableDamage;
        #endregion

        /// <summary>
        /// Left as default, so a miss returns a hit whose collider is null.
        /// </summary>
        private RaycastHit noneHit;

        #region MonoBehaviour
        protected override void Awake()
        {
            // Hides both end objects and turns damage off until ToggleLasers(true).
            ToggleLasers(false);
            state = States.Hide;

            this.noneHit = default;
        }

        protected override void Update()
        {
            base.Update();

            tmpTime += Time.deltaTime;
            // Each half second the hit table is emptied, letting a target that stays in the beam
            // be damaged again.
            if (tmpTime >= 0.5f)
            {
                hittedGameObjects.Clear();
                tmpTime = 0.0f;
            }
        }
        #endregion

        #region Laser
        public RaycastHit Ray()
        {
            // Example: LaserWidth 1 gives widthOffset 0.23, and the box half extents are 0.115 on
            // each axis.
            float widthOffset = LaserWidth * colOffset;

            line.SetPosition(0, transform.position);
            float centerOffset = 0.0f;
            if(RayOffsetCenter != null)
            {
                // The cast origin is pulled back by this distance, so colliders between
                // RayOffsetCenter and the emitter are caught too.
                centerOffset = Vector3.Distance(transform.position, RayOffsetCenter.position);
            }
            if (Physics.BoxCast(
                transform.position - transform.forward * centerOffset,
                Vector3.one * widthOffset * 0.5f,
                transform.forward,
                out RaycastHit hit,
                Quaternion.identity,
                maxDistance: 200f,
                layerMask: (int)LayerMasks.enemyRayMask))
            {
                // A zero distance means the box already overlapped a collider at its start, where
                // Unity reports no usable point, so the emitter position is used.
                Vector3 hitPosition = hit.distance != 0f ? hit.point : transform.position;

                // Because the origin may sit behind the emitter, a hit behind it would point the
                // beam backward; it is clamped to zero length instead.
                if(Vector3.Dot(transform.forward, hitPosition-transform.position) < 0.0f)
                {
                    hitPosition = transform.position;
                }

                float dis = Vector3.Distance(transform.position, hitPosition);
                // The end is placed along forward at the hit distance rather than at the hit
                // point, so the beam stays straight even when the point is off-axis.
                endLaser.position = transform.position + transform.forward * dis;
                line.SetPosition(1, endLaser.position);

                if (enableDamage)
                {
                    if(hit.collider.TryGetComponent(out AttackHitter ah))
                    {
                        Damage(ah);
                    }
                }

                return hit;
            }
            else
            {
                // A miss draws the beam to the full 200-unit cast range.
                endLaser.position = transform.position + transform.forward * 200;
                line.SetPosition(1, endLaser.position);

                return noneHit;
            }
        }

        protected virtual void Damage(AttackHitter ah)
        {
            if(ah.targetBase == null)
            {
                return;
            }

            if (IsAlreadyHit(ah.targetBase.gameObject))
            {
                return;
            }

            // Recording the target here ties into the half-second clearing in Update.
            hittedGameObjects[ah.targetBase.gameObject] = true;

            // The hit direction is the reverse of the beam, pointing back toward the emitter.
            ah.targetBase.ProcessHit(new HitInfo(endLaser.position, -transform.forward, ah, this));
        }

        public void ToggleLasers(bool toggle)
        {
            startLaser.gameObject.SetActive(toggle);
            endLaser.gameObject.SetActive(toggle);

            enableDamage = toggle;
        }

        public void SetScale(Vector3 scale)
        {
            endLaser.localScale = startLaser.localScale = scale;
        }

        public void StartLaserAnim(bool isExpand, float duration)
        {
            if (!isExpand)
            {
                // Requests for a state already reached or underway are ignored, so repeated calls
                // don't restart the tween.
                if (state == States.Hide || state == States.Hiding) return;
            }
            if (isExpand)
            {
                if (state == States.Show || state == States.Showing) return;
            }

            // Stops a running animation so a reversal replaces it instead of both writing
            // widthMultiplier.
            this.StopCoroutineNullOK(coroutine);

            state = isExpand ? States.Showing : States.Hiding;
            coroutine = StartCoroutine(LaserAnim(isExpand, duration));
        }

        private IEnumerator LaserAnim(bool isExpand, float duration)
        {
            // Shrinking starts from the current width, so hiding mid-expand shrinks from the
            // partial width without a jump.
            float width = line.widthMultiplier;

            // This local shadows the field of the same name; the field's half-second timer is not
            // touched.
            float tmpTime = 0.0f;
            float start = isExpand ? 0.0f : width;
            float end = isExpand ? readyLaserWidth : 0.0f;

            while (tmpTime <= duration)
            {
                tmpTime += Time.deltaTime;
                // Mathf.Lerp clamps t, so the last frame overshooting duration still lands exactly
                // on end.
                line.widthMultiplier = Mathf.Lerp(start, end, tmpTime/duration);
                Ray();
                yield return null;

                // Pauses the animation while TimeManager reports a zero time scale.
                while(SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0())
                {
                    yield return null;
                }
            }
            // Expansion ends by jumping from readyLaserWidth to LaserWidth; hiding stays at zero.
            if (isExpand) line.widthMultiplier = LaserWidth;
            state = isExpand ? States.Show : States.Hide;
        }

        public void HideLaser()
        {
            line.widthMultiplier = 0.0f;
        }
        #endregion
    }
}
