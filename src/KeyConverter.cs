/*
 * Builds the label text and face-button color shown for an input action. GetInputDisplayText reads
 * binding 1 when a controller is in use and binding 0 otherwise, so actions are expected to keep
 * their keyboard binding first and their controller binding second.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.XInput;

namespace Alvimex {
	public static class KeyConverter {
		public static string GetInputDisplayText(InputAction input) {
			if (InputManager.Inst.UsingController) {
				return input.GetBindingDisplayString(1);
			} else {
				var txt = input.GetBindingDisplayString(0);
				return ConvertKeyText(input.bindings[0].effectivePath, txt);
			}
		}

		public static string ConvertKeyText(string path, string value) {
			// Adds a "Num " prefix to numpad keys whose display text does not already say "num".
			// For example, the path "<Keyboard>/numpad1" with the value "1" gives "Num 1". A null
			// path leaves the value as it is.
			if (path != null && path.ToLower().Contains("numpad") && !value.ToLower().Contains("num")) {
				value = "Num " + value;
			}
			return value;
		}

		public static string ConvertKeyText(string txt) {
			if (txt == "Minus") {
				return "-";
			}
			return txt;
		}

		public static Color GetButtonColor(string str) {
			var device = InputManager.Inst.GetDevice();
			// A controller that is not an XInput controller always gets white. Otherwise the
			// letters X, A, B and Y get their colors, and any other string falls back to white.
			if (InputManager.Inst.UsingController && device != null && device as XInputController == null) {
				return Color.white;
			}
			switch (str) {
				case "X": return new Color(0.0f, 0.5f, 1.0f);
				case "A": return new Color(0.46f, 0.67f, 0.24f);
				case "B": return new Color(0.81f, 0.13f, 0.14f);
				case "Y": return new Color(0.94f, 0.67f, 0.03f);
				default: return Color.white;
			}
		}
	}
}
