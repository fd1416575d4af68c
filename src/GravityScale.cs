using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// Gravity for this rigidbody scaled by gravityScale, in place of the global gravity.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class GravityScale : MonoBehaviour
    {
        public float gravityScale = 1f;
        private Rigidbody rb;

        private void Awake()
        {
            rb = GetComponent<Rigidbody>();
            rb.useGravity = false;
        }

        private void FixedUpdate()
        {
            if (rb.isKinematic)
            {
                return;
            }

            rb.velocity += Physics.gravity * gravityScale * Time.fixedDeltaTime;
        }
    }
}
