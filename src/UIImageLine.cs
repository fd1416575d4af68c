/*
 * Keeps a UI line a whole number of screen pixels thick, at least one pixel, by resizing its rect
 * against the object's lossy x scale. Start does the first sizing, and Update sizes it again
 * whenever that scale changes.
 */
using UnityEngine;

namespace Alvimex {
	public class UIImageLine : MonoBehaviour {
		public float lineWidth = 2f;
		public RectTransform rectTransform;
		public bool isVertical;

		private float scale;

		private void Start() {
			scale = transform.lossyScale.x;
			SetWidth();
		}

		private void Update() {
			if (!Mathf.Approximately(scale, transform.lossyScale.x)) {
				scale = transform.lossyScale.x;
				SetWidth();
			}
		}

		private void SetWidth() {
			// For example, lineWidth 2 at scale 0.75 gives 1.5, which rounds up to 2 pixels, so
			// the local size is 2 / 0.75 = about 2.67.
			float actualWidth = (float)System.Math.Round(lineWidth * transform.lossyScale.x, 0, System.MidpointRounding.AwayFromZero);
			if (actualWidth == 0) {
				actualWidth = 1f;
			}
			float width = actualWidth / transform.lossyScale.x;

			// A vertical line sets the rect's width, and a horizontal line sets its height.
			if (isVertical) {
				rectTransform.SetWidth(width);
			} else {
				rectTransform.SetHeight(width);
			}
		}
	}
}
