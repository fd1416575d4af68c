/*
 * Holds the left and right arrows of a choice row, toggles the visibility of each and places the
 * left arrow at a given X.
 */
using UnityEngine;

namespace Alvimex
{
    public class ChoiceArrows : MonoBehaviour
    {
        public RectTransform leftArrow;
        public RectTransform rightArrow;

        public void SetArrow(bool left, bool right)
        {
            leftArrow.gameObject.SetActive(left);
            rightArrow.gameObject.SetActive(right);
        }

        public void SetLeftArrowPos(float x)
        {
            leftArrow.SetAnchoredPositionX(x);
        }
    }
}
