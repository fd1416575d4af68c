/*
 * A game over drop that shows a gun or skill as a frozen Spine pose and flies off with random
 * velocity and spin. SetDropItem must be called right after instantiation, because FixedUpdate
 * uses the skeleton transform it picks. Each physics step adds horizontal acceleration and turns
 * the visual, not the rigidbody.
 */
using UnityEngine;
using Spine.Unity;

namespace Alvimex
{
    public class GameOverDropItem : MonoBehaviour
    {
        [SerializeField] private SkeletonAnimation skillSkAnim;
        [SerializeField] private SkeletonAnimation gunSkAnim;
        [SerializeField] private Rigidbody rb;
        [SerializeField] private Vector2 minVelocity;
        [SerializeField] private Vector2 maxVelocity;
        [SerializeField] private float minTorque;
        [SerializeField] private float maxTorque;
        [SerializeField] private float z;
        [SerializeField] private float acceleration;

        /// <summary>
        /// Degrees per second applied to the visual's local Z rotation.
        /// </summary>
        private float torque;
        private Transform skAnimT;

        private void FixedUpdate()
        {
            var v = rb.velocity;
            // Speed grows along the current x direction. Mathf.Sign returns 1 for zero, so a drop
            // with no x speed accelerates towards +x.
            v.x += Mathf.Sign(v.x) * acceleration * Time.fixedDeltaTime;
            rb.velocity = v;
            // Only the skeleton's transform turns; the rigidbody's rotation is left alone.
            skAnimT.AddLocalEulerAnglesZ(torque * Time.fixedDeltaTime);
        }

        public void SetDropItem(bool isSkill, int dir, string id)
        {
            Spine.TrackEntry track;
            if (isSkill)
            {
                track = skillSkAnim.AnimationState.SetAnimation(0, id, false);
                skAnimT = skillSkAnim.transform;
            }
            else
            {
                track = gunSkAnim.AnimationState.SetAnimation(0, id, false);
                skAnimT = gunSkAnim.transform;
            }
            skAnimT.gameObject.SetActive(true);
            // A zero time scale holds the animation named by id at its first pose.
            track.TimeScale = 0f;
            // dir (±1) mirrors only the horizontal speed; z is a fixed forward speed.
            rb.velocity = new Vector3(dir * Random.Range(minVelocity.x, maxVelocity.x),
                                      Random.Range(minVelocity.y, maxVelocity.y),
                                      z);
            torque = Random.Range(minTorque, maxTorque);
        }
    }
}
