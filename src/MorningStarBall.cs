/*
 * A flail ball that, during each physics step, sweeps a sphere from its last position to its
 * current one and passes each AttackHitter it crosses to ProcessHit in order of distance. Touching
 * the player shield layer pauses the sweep for 0.2 seconds, counted down in Update. While paused,
 * the previous position is not advanced, so the next sweep covers the whole path since the shield
 * contact. The ball also acts as the parry handler: a parry spawns a player bullet, aimed back at
 * the owning MorningStar when the parry direction is close enough, and tells the owner it was
 * parried.
 */
using UnityEngine;

namespace Alvimex
{
    public class MorningStarBall : DamageSource, IParriable
    {
        #region Variables
        [SerializeField]
        protected float circleCastSize = -1.0f;

        [SerializeField]
        private Transform parriedMornigStarBullet;

        [SerializeField]
        private float parriedAdjustAngle = 90f;
        #endregion

        public MorningStar Roboko { get; set; }


        #region MonoBehaviour
        protected override void Awake()
        {
            base.Awake();
            // Registers this ball with its Parriable component so parries reach OnParry.
            GetComponent<Parriable>().iPariable = this;
        }

        protected override void Update()
        {
            base.Update();

            if(rayDisabledTime > 0f)
            {
                rayDisabledTime -= Time.deltaTime;
            }
            // The ray turns back on once the countdown reaches zero or below.
            rayEnabled = rayDisabledTime <= 0f;
        }

        private void OnEnable()
        {
            rayEnabled = true;
            // Resets the sweep start so a pooled ball that is re-enabled doesn't sweep from where
            // it was last disabled.
            prePosition = transform.position;
        }
        #endregion

        #region Collision
        private Vector3 prePosition;
        private bool rayEnabled;

        private float rayDisabledTime;

        /// <summary>
        /// Fixed buffer: at most five hits are handled per physics step.
        /// </summary>
        private RaycastHit[] hits = new RaycastHit[5];

        protected virtual void FixedUpdate()
        {
            if (!rayEnabled)
            {
                return;
            }

            Vector3 dir = (transform.position - prePosition).normalized;

            float dis = Vector3.Distance(transform.position, prePosition);

            // Sweeping between frame positions keeps a fast ball from skipping past thin
            // colliders.
            int hitNum = Physics.SphereCastNonAlloc(prePosition, circleCastSize, dir, hits, dis, (int)LayerMasks.enemyProjectileMask);
            System.Array.Sort(hits, 0, hitNum, RaycastHitDistanceComparer.Inst);

            for(int i = 0;i < hitNum;i++)
            {
                RaycastHit col = hits[i];

                if (col.collider.gameObject.TryGetComponent(out AttackHitter ah))
                {
                    // A zero point signals a collider overlapping the sphere at its start, so the
                    // collider's position is used instead.
                    Vector3 hitPosition = col.point == Vector3.zero ? col.collider.transform.position : col.point;

                    HitInfo hitInfo = new HitInfo(hitPosition, col.normal, ah, this);
                    if (ah.targetBase != null || ah.brakableObject != null)
                    {
                        ah.ProcessHit(hitInfo);
                    }

                    // The loop carries on after a shield contact, so other hits in the same step
                    // are still processed.
                    if (col.collider.gameObject.layer == LayerMasks.playerShieldLayer)
                    {
                        rayEnabled = false;

                        SetRayDisabledTimer();
                    }
                }
            }

            prePosition = transform.position;
        }

        private void SetRayDisabledTimer()
        {
            rayDisabledTime = 0.2f;
        }
        #endregion

        #region Parry
        public void OnParry(Vector3 dir)
        {
            Vector3 robokoXZPos = Roboko.transform.position-transform.position;
            // Flattening onto the XZ plane keeps the height difference out of the angle test.
            robokoXZPos.y = 0f;
            // With the default 90 degrees, any parry with some component toward the owner is
            // redirected straight at it.
            if(Vector3.Angle(robokoXZPos, dir) < parriedAdjustAngle)
            {
                dir = robokoXZPos;
            }

            Pool.PlayerAttacks.Spawn(parriedMornigStarBullet, transform.position, Quaternion.LookRotation(dir)).GetComponent<RayProjectile>().Shot();

            Roboko.OnParried();
        }
        #endregion

        private void OnDrawGizmos()
        {
            Gizmos.color = new Color(1.0f, 0f, 0f, 0.2f);
            Gizmos.DrawSphere(prePosition, circleCastSize);
            Gizmos.DrawSphere(transform.position, circleCastSize);
        }
    }
}
