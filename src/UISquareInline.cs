/*
 * Draws a hollow rectangle outline just inside its rect as four strips, left, top, right and
 * bottom, built from 12 vertices. The line is rounded to a whole number of screen pixels, with a
 * minimum of one. The mesh is rebuilt when the rect's size changes. Emission gives the graphic its
 * own copy of its material and pulses a shader emission value up and back down.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex {
	[RequireComponent(typeof(CanvasRenderer))]
	public class UISquareInline : MaskableGraphic {
		public float lineWidth = 2f;

		private Vector3[] corners = new Vector3[4];
		private bool isMakeNewMaterial;

		protected override void OnRectTransformDimensionsChange() {
			base.OnRectTransformDimensionsChange();
			SetVerticesDirty();
			SetMaterialDirty();
		}

		protected override void OnPopulateMesh(VertexHelper vh) {
			vh.Clear();

			// A screen-space overlay canvas, or no canvas, uses the object's lossy x scale. Other
			// render modes use the screen width divided by Consts.screenWidth.
			float scaleRatio = canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay
				? transform.lossyScale.x
				: (float)Screen.width / Consts.screenWidth;

			// For example, lineWidth 2 at ratio 0.2 gives 0.4, which rounds to 0 and is raised to
			// 1 pixel, so the local width is 1 / 0.2 = 5.
			float actualWidth = (float)System.Math.Round(lineWidth * scaleRatio, 0, System.MidpointRounding.AwayFromZero);
			if (actualWidth == 0) {
				actualWidth = 1f;
			}
			float width = actualWidth / scaleRatio;

			rectTransform.GetLocalCorners(corners);
			AddVert(vh, corners[0]);							//	0 外周左下（左下基準）
			AddVert(vh, corners[1]);							//	1 外周左上
			AddVert(vh, corners[1] + Vector3.right * width);	//	2 内＋周左上
			AddVert(vh, corners[0] + Vector3.right * width);    //	3 内＋周左下
			AddVert(vh, corners[1] + Vector3.right * width + Vector3.down * width);  //	4 内周左上
			AddVert(vh, corners[2] + Vector3.left * width + Vector3.down * width);	 //	5 内周右上
			AddVert(vh, corners[2] + Vector3.left * width);		//	6 内＋周右上
			AddVert(vh, corners[2]);							//	7 外周右上
			AddVert(vh, corners[3]);							//	8 外周右下（左下基準）
			AddVert(vh, corners[3] + Vector3.left * width);		//	9 内＋周右下
			AddVert(vh, corners[3] + Vector3.left * width + Vector3.up * width);    //	10 内周右下
			AddVert(vh, corners[0] + Vector3.right * width + Vector3.up * width);   //	11 内周左下

			// Each pair of triangles makes one strip. The top and bottom strips stop at the inner
			// edges of the side strips, so no area is drawn twice.
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(0, 2, 3);
			vh.AddTriangle(4, 5, 6);
			vh.AddTriangle(1, 4, 6);
			vh.AddTriangle(6, 7, 8);
			vh.AddTriangle(6, 8, 9);
			vh.AddTriangle(0, 9, 10);
			vh.AddTriangle(0, 10, 11);
		}

		private void AddVert(VertexHelper vh, Vector2 pos) {
			var vert = UIVertex.simpleVert;
			vert.position = pos;
			vert.color = color;
			vh.AddVert(vert);
		}

		public void Emission() {
			// The material is copied only on the first call, so the emission change affects this
			// graphic alone and not others that share the material.
			if (!isMakeNewMaterial) {
				material = new Material(material);
			}
			isMakeNewMaterial = true;
			// An inactive object cannot start coroutines, so it skips the pulse but still keeps
			// the copied material.
			if (!gameObject.activeSelf) {
				return;
			}
			StartCoroutine(EmissionAnim());
		}

		private IEnumerator EmissionAnim() {
			float tmpTime = 0f;
			float duration = 0.2f;
			float emissionPower = 5f;

			// Raises emission from 0 to 5 over 0.2 seconds of unscaled time and then lowers it
			// back to 0. Lerp clamps its input, so the last step of each phase stops at its end
			// value.
			while (tmpTime <= duration) {
				tmpTime += Time.unscaledDeltaTime;
				material.SetFloat(Consts.emissionPowerId, Mathf.Lerp(0f, emissionPower, tmpTime / duration));
				yield return null;
			}

			tmpTime = 0f;

			while (tmpTime <= duration) {
				tmpTime += Time.unscaledDeltaTime;
				material.SetFloat(Consts.emissionPowerId, Mathf.Lerp(emissionPower, 0f, tmpTime / duration));
				yield return null;
			}
		}
	}
}
