/*
 * Shows one choco cell on the result screen by activating a single image chosen from the HP value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex
{
    public class ResultChoco : MonoBehaviour
    {
        [SerializeField] Image[] images;
        [SerializeField] Image[] bonusChocoImages;
        [SerializeField] Image frame;

        public void Set(int hp, bool isNoFrame, bool noChoco)
        {
            if (isNoFrame)
                frame.enabled = false;

            if (noChoco)
                return;

            // Negative values pick bonus images by magnitude, so -2 activates index 1. Indices are
            // clamped to the array, so hp 0 and hp 1 both show index 0.
            if (hp < 0)
            {
                bonusChocoImages[Mathf.Clamp(Mathf.Abs(hp) - 1, 0, bonusChocoImages.Length - 1)].gameObject.SetActive(true);
                return;
            }

            images[Mathf.Clamp(hp - 1, 0, images.Length - 1)].gameObject.SetActive(true);
        }
    }
}
