// Stand-in for UnityEngine.InputSystem (devices): Keyboard, Mouse, Gamepad and XInputController as plain control trees.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem {
	public enum InputDeviceChange { Added, Removed, Disconnected, Reconnected, Enabled, Disabled, UsageChanged, ConfigurationChanged, SoftReset, HardReset }

	public class InputDevice : InputControl {
		private static int s_NextDeviceId = 1;

		public int deviceId { get; internal set; }
		public bool added { get; internal set; }
		public double lastUpdateTime { get; internal set; }

		public override string layout {
			get { return GetType().Name; }
		}

		// The most general device layout this device belongs to, e.g. "Gamepad" for an XInputController.
		internal string baseLayout {
			get {
				Type t = GetType();
				while (t.BaseType != null && t.BaseType != typeof(InputDevice)) {
					t = t.BaseType;
				}
				return t.Name;
			}
		}

		public InputDevice() {
			device = this;
			deviceId = s_NextDeviceId++;
			name = layout;
			displayName = layout;
			shortDisplayName = layout;
		}

		public override float EvaluateMagnitude() {
			return 0;
		}

		internal override float EvaluateMagnitudeAtFrameStart() {
			return 0;
		}

		public virtual void MakeCurrent() { }

		internal virtual void OnRemoved() { }

		// Keeps controls that are computed from others (shift from left/right shift, any key) in step.
		internal virtual void OnControlSet(InputControl control) { }

		protected ButtonControl Button(string controlName, string controlDisplayName) {
			return AddChild(new ButtonControl(), controlName, controlDisplayName);
		}
	}

	/// <summary>
	/// Ends at F12 and has no OEM1 to OEM5 or IMESelected keys and no alias names such as AltGr or
	/// LeftWindows, all of which Unity's Key enum has.
	/// </summary>
	public enum Key {
		None, Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash, LeftBracket, RightBracket, Minus, Equals,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
		LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, LeftMeta, RightMeta, ContextMenu,
		Escape, LeftArrow, RightArrow, UpArrow, DownArrow, Backspace, PageDown, PageUp, Home, End, Insert, Delete, CapsLock,
		NumLock, PrintScreen, ScrollLock, Pause, NumpadEnter, NumpadDivide, NumpadMultiply, NumpadPlus, NumpadMinus, NumpadPeriod, NumpadEquals,
		Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
	}

	public class Keyboard : InputDevice {
		public static Keyboard current { get; private set; }

		static Keyboard() {
			InputSystem.EnsureInitialized();
		}

		private readonly Dictionary<Key, KeyControl> m_Keys = new Dictionary<Key, KeyControl>();

		public AnyKeyControl anyKey { get; private set; }
		public ButtonControl shiftKey { get; private set; }
		public ButtonControl ctrlKey { get; private set; }
		public ButtonControl altKey { get; private set; }

		public Keyboard() {
			foreach (Key key in Enum.GetValues(typeof(Key))) {
				if (key == Key.None) {
					continue;
				}
				string controlName = char.ToLowerInvariant(key.ToString()[0]) + key.ToString().Substring(1);
				var control = AddChild(new KeyControl(), controlName, KeyDisplayName(key));
				control.keyCode = key;
				m_Keys[key] = control;
			}
			anyKey = AddChild(new AnyKeyControl(), "anyKey", "Any Key");
			shiftKey = Button("shift", "Shift");
			ctrlKey = Button("ctrl", "Control");
			altKey = Button("alt", "Alt");
		}

		private static string KeyDisplayName(Key key) {
			string s = key.ToString();
			if (s.Length == 1) {
				return s;
			}
			if (s.StartsWith("Digit")) {
				return s.Substring("Digit".Length);
			}
			if (s.StartsWith("Numpad") && s.Length == "Numpad".Length + 1) {
				return s.Substring("Numpad".Length);
			}
			// "LeftShift" becomes "Left Shift".
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (i > 0 && char.IsUpper(s[i]) && !char.IsUpper(s[i - 1])) {
					sb.Append(' ');
				}
				sb.Append(s[i]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Named key properties exist only for the keys below, and there is no indexer by Key,
		/// unlike Unity's Keyboard, which has a property for every key and a this[Key] indexer.
		/// </summary>
		public KeyControl spaceKey { get { return m_Keys[Key.Space]; } }
		public KeyControl enterKey { get { return m_Keys[Key.Enter]; } }
		public KeyControl tabKey { get { return m_Keys[Key.Tab]; } }
		public KeyControl escapeKey { get { return m_Keys[Key.Escape]; } }
		public KeyControl upArrowKey { get { return m_Keys[Key.UpArrow]; } }
		public KeyControl downArrowKey { get { return m_Keys[Key.DownArrow]; } }
		public KeyControl leftArrowKey { get { return m_Keys[Key.LeftArrow]; } }
		public KeyControl rightArrowKey { get { return m_Keys[Key.RightArrow]; } }
		public KeyControl aKey { get { return m_Keys[Key.A]; } }
		public KeyControl dKey { get { return m_Keys[Key.D]; } }
		public KeyControl fKey { get { return m_Keys[Key.F]; } }
		public KeyControl iKey { get { return m_Keys[Key.I]; } }
		public KeyControl oKey { get { return m_Keys[Key.O]; } }
		public KeyControl pKey { get { return m_Keys[Key.P]; } }
		public KeyControl sKey { get { return m_Keys[Key.S]; } }
		public KeyControl uKey { get { return m_Keys[Key.U]; } }
		public KeyControl wKey { get { return m_Keys[Key.W]; } }

		public override void MakeCurrent() {
			current = this;
		}

		internal override void OnRemoved() {
			if (current == this) {
				current = null;
			}
		}

		internal override void OnControlSet(InputControl control) {
			if (control == anyKey || control == shiftKey || control == ctrlKey || control == altKey) {
				return;
			}
			shiftKey.SetValue(Mathf.Max(m_Keys[Key.LeftShift].state.Latest(), m_Keys[Key.RightShift].state.Latest()));
			ctrlKey.SetValue(Mathf.Max(m_Keys[Key.LeftCtrl].state.Latest(), m_Keys[Key.RightCtrl].state.Latest()));
			altKey.SetValue(Mathf.Max(m_Keys[Key.LeftAlt].state.Latest(), m_Keys[Key.RightAlt].state.Latest()));
			float any = 0;
			foreach (var key in m_Keys.Values) {
				any = Mathf.Max(any, key.state.Latest());
			}
			anyKey.SetValue(any);
		}
	}

	/// <summary>
	/// Derives straight from InputDevice, unlike Unity's Mouse, which derives from Pointer, so this
	/// mouse has no press, pressure, radius or clickCount controls.
	/// </summary>
	public class Mouse : InputDevice {
		public static Mouse current { get; private set; }

		static Mouse() {
			InputSystem.EnsureInitialized();
		}

		public Vector2Control position { get; private set; }
		public Vector2Control delta { get; private set; }
		public Vector2Control scroll { get; private set; }
		public ButtonControl leftButton { get; private set; }
		public ButtonControl rightButton { get; private set; }
		public ButtonControl middleButton { get; private set; }
		public ButtonControl forwardButton { get; private set; }
		public ButtonControl backButton { get; private set; }

		public Mouse() {
			position = AddChild(new Vector2Control(), "position", "Position");
			delta = AddChild(new Vector2Control(), "delta", "Delta");
			delta.SetResetEachFrame();
			scroll = AddChild(new Vector2Control(), "scroll", "Scroll");
			scroll.SetResetEachFrame();
			leftButton = Button("leftButton", "Left Button");
			rightButton = Button("rightButton", "Right Button");
			middleButton = Button("middleButton", "Middle Button");
			forwardButton = Button("forwardButton", "Forward");
			backButton = Button("backButton", "Back");
		}

		public override void MakeCurrent() {
			current = this;
		}

		internal override void OnRemoved() {
			if (current == this) {
				current = null;
			}
		}
	}

	public class Gamepad : InputDevice {
		private static readonly List<Gamepad> s_Gamepads = new List<Gamepad>();

		public static Gamepad current { get; private set; }

		static Gamepad() {
			InputSystem.EnsureInitialized();
		}

		public static ReadOnlyArray<Gamepad> all {
			get { return new ReadOnlyArray<Gamepad>(s_Gamepads.ToArray()); }
		}

		public ButtonControl buttonSouth { get; private set; }
		public ButtonControl buttonEast { get; private set; }
		public ButtonControl buttonWest { get; private set; }
		public ButtonControl buttonNorth { get; private set; }
		public ButtonControl leftShoulder { get; private set; }
		public ButtonControl rightShoulder { get; private set; }
		public ButtonControl leftTrigger { get; private set; }
		public ButtonControl rightTrigger { get; private set; }
		public ButtonControl startButton { get; private set; }
		public ButtonControl selectButton { get; private set; }
		public ButtonControl leftStickButton { get; private set; }
		public ButtonControl rightStickButton { get; private set; }
		public StickControl leftStick { get; private set; }
		public StickControl rightStick { get; private set; }
		public DpadControl dpad { get; private set; }

		public Gamepad() {
			dpad = AddChild(new DpadControl(), "dpad", "D-Pad");
			buttonSouth = Button("buttonSouth", "A");
			buttonEast = Button("buttonEast", "B");
			buttonWest = Button("buttonWest", "X");
			buttonNorth = Button("buttonNorth", "Y");
			leftStickButton = Button("leftStickPress", "LS");
			rightStickButton = Button("rightStickPress", "RS");
			leftShoulder = Button("leftShoulder", "LB");
			rightShoulder = Button("rightShoulder", "RB");
			startButton = Button("start", "Start");
			selectButton = Button("select", "Select");
			leftStick = AddChild(new StickControl(), "leftStick", "Left Stick");
			rightStick = AddChild(new StickControl(), "rightStick", "Right Stick");
			leftTrigger = Button("leftTrigger", "LT");
			rightTrigger = Button("rightTrigger", "RT");
		}

		public override void MakeCurrent() {
			current = this;
		}

		internal void OnAddedToSystem() {
			if (!s_Gamepads.Contains(this)) {
				s_Gamepads.Add(this);
			}
		}

		/// <summary>
		/// When the current gamepad is removed, the last one still listed becomes current, unlike
		/// Unity, which sets Gamepad.current to null.
		/// </summary>
		internal override void OnRemoved() {
			s_Gamepads.Remove(this);
			if (current == this) {
				current = s_Gamepads.Count > 0 ? s_Gamepads[s_Gamepads.Count - 1] : null;
			}
		}
	}
}

namespace UnityEngine.InputSystem.XInput {
	public class XInputController : Gamepad { }
}
