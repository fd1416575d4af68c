using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// Piece knocked away when an enemy dies: it flies off along the given direction with an upward
    /// kick and a spin, and hides itself once it falls below the floor.
    /// </summary>
    public class BlownObject : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer sr;
        [SerializeField] private Rigidbody rb;
        [SerializeField] private float forceMin = 7f;
        [SerializeField] private float forceMax = 10f;
        [SerializeField] private float yMin = 6f;
        [SerializeField] private float yMax = 10f;
        public float torque = 100f;

        private void Update()
        {
            if (transform.position.y <= -1f)
            {
                gameObject.SetActive(false);
            }
        }

        public void Blow(Sprite sprite, Vector3 dir)
        {
            sr.sprite = sprite;
            Blow(dir);
        }

        /// <summary>
        /// sortingOrder puts pieces blown together in front of or behind each other.
        /// </summary>
        public void Blow(Sprite sprite, Vector3 dir, int sortingOrder)
        {
            sr.sortingOrder = sortingOrder;
            Blow(sprite, dir);
        }

        /// <summary>
        /// The horizontal direction is jittered by ±20 degrees, and the spin side follows the
        /// direction's x sign.
        /// </summary>
        public void Blow(Vector3 dir)
        {
            gameObject.SetActive(true);
            dir.y = 0f;
            dir = Quaternion.AngleAxis(Random.Range(-20f, 20f), Vector3.up) * dir.normalized;

            rb.isKinematic = false;
            rb.velocity = dir * Random.Range(forceMin, forceMax) + Vector3.up * Random.Range(yMin, yMax);
            rb.AddTorque(Vector3.forward * (dir.x > 0f ? -torque : torque));
        }

        public void FlipSprite()
        {
            sr.flipX = !sr.flipX;
        }

        public void SetSpriteColor(Color color)
        {
            sr.color = color;
        }
    }
}
