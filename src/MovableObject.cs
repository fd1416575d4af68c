/*
 * Lets floor gimmicks push a Rigidbody. AddForce sums the pushes. The next FixedUpdate moves the
 * body by that sum times fixedDeltaTime if it is on ground, then clears the sum. Ground is found
 * with a short downward ray or, without useRay, by counting contacts with the ground and
 * low-object layers.
 */
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// 動かない床、渡り廊下に吹っ飛ばされないようにつける
    /// </summary>
    public class MovableObject : MonoBehaviour
    {
        [SerializeField]
        private Rigidbody rigid = null;
        [SerializeField]
        private bool useRay;

        private float rayLength = 0.3f;
        private Vector3 addedForce;
        private int groundCount;
        /// <summary>
        /// Set by the first AddForce and never cleared, so FixedUpdate does nothing until a push
        /// arrives.
        /// </summary>
        private bool isGimmickExist;

        private void FixedUpdate()
        {
            if (!isGimmickExist)
            {
                return;
            }

            if (useRay)
            {
                // The ray starts 0.15 above the body and reaches 0.15 below it.
                if (Physics.Raycast(rigid.transform.position + (Vector3.up * rayLength / 2), Vector3.down,
                        rayLength, (int)LayerMasks.groundOrLowObjectMask))
                {
                    Move();
                }
            }
            else if (IsGrounded())
            {
                Move();
            }

            // Cleared even when airborne, so pushes do not build up while the body is off the
            // ground.
            addedForce = Vector3.zero;

        }

        private void Move()
        {
            // Example: a summed push of 5 moves the body 0.1 per step when fixedDeltaTime is 0.02.
            rigid.MovePosition(rigid.transform.position + addedForce * Time.fixedDeltaTime);
        }


        public void AddForce(Vector3 v)
        {
            isGimmickExist = true;
            addedForce += v;
        }

        private bool IsGrounded()
        {
            return groundCount > 0;
        }

        private void OnCollisionEnter(Collision collision)
        {
            int layer = collision.gameObject.layer;

            if (!useRay)
            {
                if (layer == LayerMasks.groundLayer || layer == LayerMasks.lowObjectLayer)
                {
                    groundCount++;
                }
            }

        }

        private void OnCollisionExit(Collision collision)
        {
            int layer = collision.gameObject.layer;

            if (!useRay)
            {
                if (layer == LayerMasks.groundLayer || layer == LayerMasks.lowObjectLayer)
                {
                    groundCount--;
                }
            }
        }
    }
}
