/*
 * A pooled trigger zone that deals damage through AttackHitter components. On spawn it either
 * turns collision on at once or runs PlayDamageField. In that sequence a linked sphere collider
 * first grows from zero to its authored radius over colOnDuration with collision on; with no
 * sphere linked, collision stays off for that time. Collision is then on for colOffDuration and
 * finally off. Trigger enter and stay both call Damage, which resolves the struck object, skips
 * any already in the inherited hit record, records it and sends a HitInfo. Awake must run first,
 * since it caches the radius, the Rigidbody and the off wait.
 */
using System.Collections;
using PathologicalGames;
using UnityEngine;

namespace Alvimex
{
    public class DamageArea : DamageSource
    {
        /// <summary>
        /// -1 means unused: OnSpawned starts the timed sequence only when either duration is zero
        /// or more, and with this one below zero the growth loop is skipped.
        /// </summary>
        [Header("DamageArea")] public float colOnDuration = -1;
        public float colOffDuration = -1;
        public SphereCollider scaleLinkCollider;
        public bool isManualPlay;
        public bool canHitObstacle;
        public bool isHitPosCenter;

        [Header("Distance Damage Multi")]
        [SerializeField]
        private bool useDistanceMulti;

        [SerializeField]
        private AnimationCurve distanceMultiCurve;

        protected float defaultRadius;
        protected Rigidbody rigidbody3d;
        protected Coroutine playCoroutine;
        protected WaitForSeconds offWait;

        protected override void Awake()
        {
            base.Awake();

            if (scaleLinkCollider != null)
            {
                defaultRadius = scaleLinkCollider.radius;
            }

            rigidbody3d = GetComponent<Rigidbody>();

            if (colOffDuration > 0f)
            {
                // Only a positive off duration creates the wait; without it collision turns off in
                // the same frame it turned on.
                offWait = new WaitForSeconds(colOffDuration);
            }
        }

        protected override void OnSpawned(SpawnPool pool)
        {
            base.OnSpawned(pool);

            // Manual areas stay idle until ManualPlay or ToggleCollision is called.
            if (isManualPlay)
            {
                return;
            }

            if (colOnDuration >= 0f || colOffDuration >= 0f)
            {
                playCoroutine = StartCoroutine(PlayDamageField());
            }
            else
            {
                rigidbody3d.detectCollisions = true;
            }
        }

        public void ManualPlay()
        {
            playCoroutine = StartCoroutine(PlayDamageField());
        }

        protected virtual IEnumerator PlayDamageField()
        {
            if (scaleLinkCollider != null)
            {
                scaleLinkCollider.radius = 0f;
                rigidbody3d.detectCollisions = true;
            }
            else
            {
                rigidbody3d.detectCollisions = false;
            }

            float tmpTime = 0f;
            // Captured once so the curve scales the starting multiplier each frame instead of
            // compounding its own earlier result.
            float dm = DamageMulti;
            while (tmpTime <= colOnDuration)
            {
                tmpTime += Time.deltaTime;
                if (scaleLinkCollider != null)
                {
                    // Example: colOnDuration 0.5 and defaultRadius 2 give a radius of 1 at 0.25 s;
                    // Lerp clamps the ratio, so overshoot on the last frame still ends at 2.
                    scaleLinkCollider.radius = Mathf.Lerp(0, defaultRadius, tmpTime / colOnDuration);
                    if (useDistanceMulti)
                    {
                        // The curve is sampled at the growth ratio from 0 to 1, so its value at 1
                        // is the multiplier once the sphere is full.
                        DamageMulti = dm * distanceMultiCurve.Evaluate(scaleLinkCollider.radius / defaultRadius);
                    }
                }

                yield return null;

                // The growth is held in place for as long as TimeManager reports a zero time
                // scale.
                while (TimeManager.Inst.IsTimeScale0())
                {
                    yield return null;
                }
            }

            rigidbody3d.detectCollisions = true;

            if (offWait != null)
            {
                yield return offWait;
            }

            rigidbody3d.detectCollisions = false;
        }

        public void StopPlay()
        {
            // Ends any running sequence and forces collision off, whichever phase it was in.
            MyExtensions.StopCoroutineNullOK(this, playCoroutine);
            rigidbody3d.detectCollisions = false;
        }

        private void OnTriggerEnter(Collider other)
        {
            Damage(other);
        }

        private void OnTriggerStay(Collider other)
        {
            // Stay events only land after the hit record has been cleared, as a cooldown subclass
            // does; otherwise IsAlreadyHit rejects them.
            Damage(other);
        }

        public void ToggleCollision(bool toggle)
        {
            rigidbody3d.detectCollisions = toggle;
        }

        protected virtual void Damage(Collider other)
        {
            var c = other.GetComponent<AttackHitter>();
            if (c == null)
            {
                return;
            }

            // Without canHitObstacle only hitters with a targetBase count; with it, anything
            // HasTargetOrBrakable accepts.
            if (!canHitObstacle)
            {
                if (c.targetBase == null)
                {
                    return;
                }
            }
            else
            {
                if (!c.HasTargetOrBrakable())
                {
                    return;
                }
            }

            var otherObj = c.GetTargetOrBrakable();
            if (IsAlreadyHit(otherObj))
            {
                return;
            }

            // Keyed by the resolved object rather than the collider, so colliders that resolve to
            // one object yield a single hit.
            hittedGameObjects[otherObj] = true;

            // isHitPosCenter reads targetBase, so an obstacle without one uses the closest point.
            c.ProcessHit(new HitInfo(isHitPosCenter && c.targetBase != null ? c.targetBase.center.position - Vector3.forward * 0.2f :
                other.ClosestPoint(transform.position),
                (transform.position - other.transform.position).normalized, c, this));
        }
    }
}
