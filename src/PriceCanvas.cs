/*
 * Shows a price on a canvas drawn by the game camera, applying offset once on Awake and widening
 * the frame for larger prices.
 */
using UnityEngine;

namespace Alvimex {

    public class PriceCanvas : MonoBehaviour {
    
        [SerializeField]
        private RectTransform frame;
        [SerializeField]
        private LocalizeTextMeshPro textMesh;

        [SerializeField]
        private Vector3 offset;

        void Awake() {
            GetComponent<Canvas>().worldCamera = CameraManager.Inst.Camera;
            transform.localPosition += offset;
        }

        public void SetPrice(int v) {
            textMesh.SetText("{0}", v);
            // Prices of 100 or more get a 105-wide frame; nothing here narrows it again for a
            // later smaller price.
            if (v >= 100) {
                frame.SetWidth(105f);
            }
        }

    }

}
