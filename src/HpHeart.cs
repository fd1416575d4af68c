/*
 * Animates one HUD heart's inner image between empty (scale 0) and full (scale 1) at scaleSpeed
 * per second. Show and Hide only set the direction; Update moves the scale until it passes the
 * bound, then clamps it there and stops.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex
{
    public class HpHeart : MonoBehaviour
    {
        [SerializeField] RectTransform heart = default;
        [SerializeField] GameObject emptyImage = default;
        [SerializeField] Sprite instantHpSprite = default;
        [SerializeField] float scaleSpeed = default;

        int scaleDir = 0;
        bool isInstant = false;

        void Update()
        {
            if (scaleDir == 0) return;

            // Uses scaled time, so the animation stops when the game is paused.
            heart.localScale += scaleDir * Vector3.one * Time.deltaTime * scaleSpeed;

            if(heart.localScale.x < 0 && scaleDir == -1)
            {
                heart.localScale = Vector3.zero;
                scaleDir = 0;
                if (isInstant)
                {
                    // Instant hearts remove themselves once empty; Show reactivates them.
                    gameObject.SetActive(false);
                    return;
                }
            }
            else if(heart.localScale.x > 1 && scaleDir == 1)
            {
                heart.localScale = Vector3.one;
                scaleDir = 0;
            }
        }

        /// <summary>
        /// Marks the heart as temporary HP: no empty background, and a different sprite.
        /// </summary>
        public void SetInstant()
        {
            isInstant = true;
            emptyImage.SetActive(false);
            heart.GetComponent<Image>().sprite = instantHpSprite;
        }

        public void Hide()
        {
            scaleDir = -1;
        }

        /// <summary>
        /// Sets the scale instantly, without animating.
        /// </summary>
        public void SetScale(float n)
        {
            heart.localScale = Vector3.one * n;
        }

        public void Show()
        {
            gameObject.SetActive(true);
            // Always restarts from empty, even if the heart was partly filled.
            heart.localScale = Vector3.zero;
            scaleDir = 1;
        }
    }
}
