/*
 * A melee swing built on DamageArea. PlayDamageField hides a child collider at a start yaw, shows
 * it after colOnDuration, turns it to an end yaw after colRotateTime and hides it after
 * colOffDuration, with Rigidbody collision following the collider's visibility. The yaw pair
 * depends on which way transform.forward.x points. Damage accepts anything HasTargetOrBrakable
 * allows, ignoring canHitObstacle, and always places the hit at the closest point.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class EnemyMeleeArea : DamageArea
    {
        [SerializeField] [Header("Melee")] private Transform col;
        [SerializeField] private float colRotateTime;
        protected WaitForSeconds rotateWait;
        protected WaitForSeconds onWait;

        protected override void Awake()
        {
            base.Awake();
            if (colOnDuration > 0f)
            {
                // Only a positive on duration waits; otherwise the collider appears in the frame
                // the sequence starts.
                onWait = new WaitForSeconds(colOnDuration);
            }

            rotateWait = new WaitForSeconds(colRotateTime);
        }

        protected override IEnumerator PlayDamageField()
        {
            var dir = Mathf.Sign(transform.forward.x);
            // Mathf.Sign returns 1 for zero, so a forward with an x of 0 takes the 225 to 315
            // pair.
            int start = dir == 1 ? 225 : -45;
            int end = dir == 1 ? 315 : -135;

            col.SetLocalEulerAnglesY(start);
            col.gameObject.SetActive(false);
            rigidbody3d.detectCollisions = false;

            if (onWait != null)
            {
                yield return onWait;
            }

            col.gameObject.SetActive(true);
            rigidbody3d.detectCollisions = true;

            if (rotateWait != null)
            {
                yield return rotateWait;
            }

            col.SetLocalEulerAnglesY(end);

            if (offWait != null)
            {
                yield return offWait;
            }

            col.gameObject.SetActive(false);
            rigidbody3d.detectCollisions = false;
        }

        protected override void Damage(Collider other)
        {
            var c = other.GetComponent<AttackHitter>();
            if (c == null)
            {
                return;
            }

            if (!c.HasTargetOrBrakable())
            {
                return;
            }

            var otherObj = c.GetTargetOrBrakable();
            if (IsAlreadyHit(otherObj))
            {
                return;
            }

            hittedGameObjects[otherObj] = true;

            c.ProcessHit(new HitInfo(other.ClosestPoint(transform.position),
                (transform.position - other.transform.position).normalized, c, this));
        }
    }
}
