using UnityEngine;
using UnityEngine.UI;

namespace Alvimex {
	/// <summary>
	/// Icon of a beaten boss on a save slot, tilted by the given angle.
	/// </summary>
	public class SaveSlotIcon : MonoBehaviour {
		[SerializeField]
		private Image image;

		public void Set(Sprite sprite, float angle) {
			image.sprite = sprite;
			transform.localEulerAngles = new Vector3(0f, 0f, angle);
		}
	}
}
