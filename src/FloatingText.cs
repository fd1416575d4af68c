using TMPro;
using UnityEngine;

namespace Alvimex {
	/// <summary>
	/// Screen-space label that follows a world transform, for debug overlays such as AimChecker.
	/// Setting a target also shows it; callers hide it by deactivating the object.
	/// </summary>
	public class FloatingText : MonoBehaviour {
		[SerializeField]
		private Vector3 offset;

		private Transform target;
		private TextMeshProUGUI textMesh;

		private void Awake() {
			textMesh = GetComponentInChildren<TextMeshProUGUI>();
		}

		public void SetTarget(Transform target) {
			this.target = target;
			gameObject.SetActive(true);
			Follow();
		}

		public void SetText(string text) {
			textMesh.text = text;
		}

		private void LateUpdate() {
			Follow();
		}

		private void Follow() {
			if (target == null) {
				return;
			}
			transform.position = CameraManager.Inst.Camera.WorldToScreenPoint(target.position + offset);
		}
	}
}
