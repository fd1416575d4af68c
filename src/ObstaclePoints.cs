/*
 * Holds XZ points and draws each as a small red sphere gizmo in the editor.
 */
using UnityEngine;

namespace Alvimex {
	public class ObstaclePoints : MonoBehaviour {
		[VectorXZ] public Vector3[] points;
		private void OnDrawGizmos() {
			if(points == null)
				return;
			Gizmos.color = Color.red;
			for(int i=0; i<points.Length; i++) {
				Gizmos.DrawSphere(points[i], 0.1f);
			}
		}
	}
}
