/*
 * Scrolls the renderer's texture horizontally each frame and repeats it in proportion to the
 * object's x scale times tileFactor.
 */
using UnityEngine;

namespace Alvimex
{
    public class ScrollTile : MonoBehaviour
    {
        [SerializeField]
        private float scrollSpeed;
        [SerializeField]
        private float tileFactor;

        private Renderer r;
        private Vector2 offset;

        private void Awake()
        {
            r = GetComponent<Renderer>();
        }

        private void Update()
        {
            // Wraps into [0, 1): a speed of 0.25 at time 5 gives 1.25, which becomes 0.25.
            float scroll = Mathf.Repeat(Time.time * scrollSpeed, 1);
            offset = new Vector2(scroll, 0);
            r.material.mainTextureOffset = offset;
            r.material.mainTextureScale = new Vector2(
                transform.localScale.x * tileFactor, 1);
        }
    }
}
