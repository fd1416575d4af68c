using UnityEngine;
using UnityEngine.UI;

namespace Alvimex {
	/// <summary>
	/// Blinks a graphic between two colours while enabled. Turning it off leaves the colour where
	/// it was, so callers set the colour they want with SetColor.
	/// </summary>
	public class BlinkColor : MonoBehaviour {
		[SerializeField]
		private Graphic target;
		[SerializeField]
		private Color colorA = Color.white;
		[SerializeField]
		private Color colorB = Color.red;
		[SerializeField]
		private float speed = 2f;

		private void Update() {
			// Unscaled time keeps the blink going while the game is paused.
			target.color = Color.Lerp(colorA, colorB, Mathf.PingPong(Time.unscaledTime * speed, 1f));
		}

		public void SetColor(Color color) {
			target.color = color;
		}
	}
}
