/*
 * A breakable piece that Blow detaches and launches through its Rigidbody with a random horizontal
 * push, upward speed and spin; Update hides it once it falls to y -1 or below.
 */
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// ボス撃破直後に砕けるパーツを管理
    /// </summary>
    public class DeadPart : MonoBehaviour
    {
        public float forceMin = 7f;
        public float forceMax = 10f;
        public float yMin = 6f;
        public float yMax = 10f;

        public float torqueMin = 1f;
        public float torqueMax = 3f;
        private void Update()
        {
            if(transform.position.y <= -1f)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 吹き飛ばす
        /// </summary>
        /// <param name="dir"></param>
        public void Blow(Vector3 dir)
        {
            gameObject.SetActive(true);

            // Moving up one level frees the piece from its direct parent's motion; this requires
            // the piece to have a parent.
            transform.parent = transform.parent.parent;

            dir.y = 0f;
            // The flattened direction is turned up to 20 degrees either way about Y to scatter the
            // pieces. dir is not normalized, so its length also scales the push.
            dir = Quaternion.AngleAxis(Random.Range(-20f, 20f), Vector3.up) * dir;

            var col = GetComponent<Collider>();
            col.enabled = true;
            var rb = GetComponent<Rigidbody>();
            rb.isKinematic = false;

            rb.velocity = dir * Random.Range(forceMin, forceMax) + Vector3.up * Random.Range(yMin, yMax);
            rb.AddTorque(Vector3.forward * Random.Range(torqueMin, torqueMax), ForceMode.VelocityChange);
        }
    }
}
