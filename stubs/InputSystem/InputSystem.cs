// Stand-in for UnityEngine.InputSystem (InputSystem, InputControlPath): the device list and control path matching.
// A Keyboard and a Mouse are present from the start; a test or the host adds gamepads with AddDevice.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;
using UnityEngine.InputSystem.XInput;

namespace UnityEngine.InputSystem {
	public static class InputSystem {
		private static readonly List<InputDevice> s_Devices = new List<InputDevice>();
		private static readonly Dictionary<string, List<InputControl>> s_PathCache = new Dictionary<string, List<InputControl>>();
		private static readonly Dictionary<string, InputDevice> s_LayoutTemplates = new Dictionary<string, InputDevice>(StringComparer.OrdinalIgnoreCase);

		internal static readonly Dictionary<string, Type> s_Layouts = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase) {
			{ "Keyboard", typeof(Keyboard) },
			{ "Mouse", typeof(Mouse) },
			{ "Gamepad", typeof(Gamepad) },
			{ "XInputController", typeof(XInputController) },
		};

		public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

		static InputSystem() {
			AddDefaultDevices();
		}

		internal static void EnsureInitialized() { }

		private static void AddDefaultDevices() {
			AddDevice<Keyboard>();
			AddDevice<Mouse>();
		}

		public static ReadOnlyArray<InputDevice> devices {
			get { return new ReadOnlyArray<InputDevice>(s_Devices.ToArray()); }
		}

		public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice, new() {
			var device = new TDevice();
			AddDevice(device, name);
			return device;
		}

		private static void AddDevice(InputDevice device, string name) {
			if (s_Devices.Contains(device)) {
				return;
			}
			// Like Unity, a second device of a layout gets a number: "Gamepad", "Gamepad1", ...
			string baseName = string.IsNullOrEmpty(name) ? device.layout : name;
			string unique = baseName;
			int n = 1;
			while (s_Devices.Exists(d => string.Equals(d.name, unique, StringComparison.OrdinalIgnoreCase))) {
				unique = baseName + n++;
			}
			device.name = unique;
			device.added = true;
			s_Devices.Add(device);
			if (device is Gamepad pad) {
				pad.OnAddedToSystem();
			}
			device.MakeCurrent();
			s_PathCache.Clear();
			onDeviceChange?.Invoke(device, InputDeviceChange.Added);
		}

		public static void RemoveDevice(InputDevice device) {
			if (!s_Devices.Remove(device)) {
				return;
			}
			device.added = false;
			device.OnRemoved();
			s_PathCache.Clear();
			onDeviceChange?.Invoke(device, InputDeviceChange.Removed);
		}

		public static InputDevice GetDevice(string nameOrLayout) {
			foreach (var d in s_Devices) {
				if (string.Equals(d.name, nameOrLayout, StringComparison.OrdinalIgnoreCase)) {
					return d;
				}
			}
			foreach (var d in s_Devices) {
				if (InputControlPath.DeviceHasLayout(d, nameOrLayout)) {
					return d;
				}
			}
			return null;
		}

		// Stand-in only: removes every device and control state and every running rebind, and puts back a fresh
		// Keyboard and Mouse, for a clean test.
		public static void Reset() {
			InputActionRebindingExtensions.RebindingOperation.CancelAllActive();
			foreach (var d in s_Devices.ToArray()) {
				RemoveDevice(d);
			}
			AddDefaultDevices();
		}

		// Every control of the added devices that the path names.
		internal static List<InputControl> FindControls(string path) {
			if (string.IsNullOrEmpty(path)) {
				return new List<InputControl>();
			}
			if (s_PathCache.TryGetValue(path, out var cached)) {
				return cached;
			}
			var result = new List<InputControl>();
			foreach (var device in s_Devices) {
				InputControlPath.CollectMatches(path, device, result);
			}
			s_PathCache[path] = result;
			return result;
		}

		// A device that is not added, used to look up display names of a layout's controls.
		internal static InputDevice GetLayoutTemplate(string layoutName) {
			if (s_LayoutTemplates.TryGetValue(layoutName, out var template)) {
				return template;
			}
			template = null;
			if (s_Layouts.TryGetValue(layoutName, out var type)) {
				template = (InputDevice)Activator.CreateInstance(type);
			}
			s_LayoutTemplates[layoutName] = template;
			return template;
		}

		// Called when a control's state is set: keeps derived controls in step, makes the device current and
		// lets running rebinds see a press.
		internal static void OnControlSet(InputControl control, bool wasPressed) {
			var device = control.device;
			device.OnControlSet(control);
			device.MakeCurrent();
			device.lastUpdateTime = Time.realtimeSinceStartup;
			if (!wasPressed && control is ButtonControl button && button.IsValuePressed(button.state.Latest())) {
				InputActionRebindingExtensions.RebindingOperation.NotifyPress(button);
			}
		}
	}

	public static class InputControlPath {
		internal static bool DeviceHasLayout(InputDevice device, string layout) {
			Type t = device.GetType();
			while (t != null && t != typeof(InputControl)) {
				if (string.Equals(t.Name, layout, StringComparison.OrdinalIgnoreCase)) {
					return true;
				}
				t = t.BaseType;
			}
			return false;
		}

		private static bool DeviceMatches(string part, InputDevice device) {
			if (part == "*") {
				return true;
			}
			if (part.StartsWith("<")) {
				int close = part.IndexOf('>');
				string layout = close > 0 ? part.Substring(1, close - 1) : part.Substring(1);
				return DeviceHasLayout(device, layout);
			}
			return string.Equals(part, device.name, StringComparison.OrdinalIgnoreCase);
		}

		private static string[] Split(string path) {
			return path.Trim().TrimStart('/').Split('/');
		}

		// The layout named in the device part of a path ("<Gamepad>/buttonSouth" gives "Gamepad").
		public static string TryGetDeviceLayout(string path) {
			if (string.IsNullOrEmpty(path)) {
				return null;
			}
			string first = Split(path)[0];
			if (first.StartsWith("<")) {
				int close = first.IndexOf('>');
				return close > 0 ? first.Substring(1, close - 1) : first.Substring(1);
			}
			if (InputSystem.s_Layouts.ContainsKey(first)) {
				return first;
			}
			var device = InputSystem.GetDevice(first);
			return device != null ? device.layout : null;
		}

		// The control part of a path ("<Gamepad>/leftStick/up" gives "leftStick/up").
		internal static string ControlPart(string path) {
			if (string.IsNullOrEmpty(path)) {
				return null;
			}
			string trimmed = path.Trim().TrimStart('/');
			int slash = trimmed.IndexOf('/');
			return slash < 0 ? null : trimmed.Substring(slash + 1);
		}

		internal static void CollectMatches(string path, InputDevice device, List<InputControl> results) {
			var parts = Split(path);
			if (parts.Length == 0 || !DeviceMatches(parts[0], device)) {
				return;
			}
			CollectBelow(device, parts, 1, results);
		}

		private static void CollectBelow(InputControl control, string[] parts, int index, List<InputControl> results) {
			if (index >= parts.Length) {
				results.Add(control);
				return;
			}
			foreach (var child in control.m_Children) {
				if (parts[index] == "*" || string.Equals(parts[index], child.name, StringComparison.OrdinalIgnoreCase)) {
					CollectBelow(child, parts, index + 1, results);
				}
			}
		}

		public static bool Matches(string expected, InputControl control) {
			if (string.IsNullOrEmpty(expected) || control == null) {
				return false;
			}
			var results = new List<InputControl>();
			CollectMatches(expected, control.device, results);
			return results.Contains(control);
		}

		// True when the path names the control or one of its parents (or its device).
		public static bool MatchesPrefix(string expected, InputControl control) {
			for (var c = control; c != null; c = c.parent) {
				if (Matches(expected, c)) {
					return true;
				}
			}
			return false;
		}

		// A readable name for a path, e.g. "Space" for "<Keyboard>/space" or "Left Stick Up" for "<Gamepad>/leftStick/up".
		public static string ToHumanReadableString(string path) {
			if (string.IsNullOrEmpty(path)) {
				return string.Empty;
			}
			string layout = TryGetDeviceLayout(path);
			string controlPart = ControlPart(path);
			if (controlPart == null) {
				return layout ?? path;
			}
			var template = layout != null ? InputSystem.GetLayoutTemplate(layout) : null;
			var control = template != null ? template.TryGetChildControl(controlPart) : null;
			if (control == null) {
				string[] parts = controlPart.Split('/');
				return parts[parts.Length - 1];
			}
			return control.displayName;
		}
	}
}

namespace UnityEngine.InputSystem.LowLevel {
	// Stand-in only: sets control states, e.g. InputState.Set("<Keyboard>/space", 1) or
	// InputState.Set("<Gamepad>/leftStick", new Vector2(0, 1)). The game sees the new state from the next frame on
	// (or this frame when set before FrameDriver.Step).
	public static class InputState {
		public static void Set(string controlPath, float value) {
			foreach (var control in InputSystem.FindControls(controlPath).ToArray()) {
				Set(control, value);
			}
		}

		public static void Set(string controlPath, Vector2 value) {
			foreach (var control in InputSystem.FindControls(controlPath).ToArray()) {
				Set(control, value);
			}
		}

		public static void Set(InputControl control, float value) {
			if (control is AxisControl axis) {
				bool wasPressed = axis is ButtonControl button && button.IsValuePressed(button.state.Latest());
				axis.SetValue(value);
				InputSystem.OnControlSet(axis, wasPressed);
				// A button under a stick or d-pad also moves its parent's vector.
				if (control.parent is DpadControl dpad) {
					var v = dpad.ReadLatest();
					dpad.x.SetValue(v.x);
					dpad.y.SetValue(v.y);
				}
			} else if (control is Vector2Control vector) {
				Set(vector, new Vector2(value, 0));
			} else {
				throw new ArgumentException("Cannot set a value on " + control);
			}
		}

		public static void Set(InputControl control, Vector2 value) {
			var vector = control as Vector2Control;
			if (vector == null) {
				Set(control, value.magnitude);
				return;
			}
			var buttons = new List<(ButtonControl, bool)>();
			foreach (var c in vector.SelfAndDescendants()) {
				if (c is ButtonControl b) {
					buttons.Add((b, b.IsValuePressed(b.state.Latest())));
				}
			}
			vector.SetValue(value);
			InputSystem.OnControlSet(vector, false);
			foreach (var (b, wasPressed) in buttons) {
				InputSystem.OnControlSet(b, wasPressed);
			}
		}
	}
}
