/*
 * Shows the default button when the scene starts and sizes its rect to the label's preferred width
 * plus 24 units of padding.
 */
using TMPro;
using UnityEngine;

namespace Alvimex
{
    public class BackAndDefaultButton : MonoBehaviour
    {
        public KdButton backButton;
        public KdButton defaultButton;
        [SerializeField] private RectTransform defaultButtonRect;
        [SerializeField] private TextMeshProUGUI defaultText;
        
        private void Start(){
            defaultButton.gameObject.SetActive(true);
            defaultButtonRect.SetWidth(defaultText.preferredWidth + 24);//padding
        }
    }
}
