// Stand-in for UnityEngine.InputSystem (controls): buttons, axes, sticks and d-pads whose states the host or a test sets.
// A value set during frame F is seen from frame F+1 on (like queued input events); "this frame" tests compare
// with the value the control had before that frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem {
	internal sealed class ControlState {
		public float value;
		public float previousValue;
		public int changedFrame = int.MinValue;
		public float pending;
		public bool hasPending;
		public int pendingFrame;
		// Deltas (mouse delta and scroll) fall back to zero on the frame after they were set.
		public bool resetEachFrame;

		private int lastSeenFrame;

		public void Sync() {
			// After the frame clock is reset (FrameDriver.Reset), earlier frame numbers mean nothing any more.
			if (Time.frameCount < lastSeenFrame) {
				changedFrame = int.MinValue;
				previousValue = value;
				if (hasPending) {
					pendingFrame = Time.frameCount - 1;
				}
			}
			lastSeenFrame = Time.frameCount;
			if (hasPending && Time.frameCount != pendingFrame) {
				previousValue = Current();
				value = pending;
				changedFrame = Time.frameCount < pendingFrame ? Time.frameCount : pendingFrame + 1;
				hasPending = false;
			}
		}

		private float Current() {
			if (resetEachFrame && changedFrame != Time.frameCount) {
				return 0;
			}
			return value;
		}

		public void Set(float v) {
			Sync();
			pending = v;
			hasPending = true;
			pendingFrame = Time.frameCount;
		}

		public float Read() {
			Sync();
			return Current();
		}

		// The value the control had when this frame began.
		public float ReadAtFrameStart() {
			Sync();
			if (changedFrame == Time.frameCount) {
				return resetEachFrame ? 0 : previousValue;
			}
			if (resetEachFrame) {
				return 0;
			}
			return value;
		}

		// The newest value, including one set but not yet seen by the game.
		public float Latest() {
			if (hasPending) {
				return pending;
			}
			return resetEachFrame && changedFrame != Time.frameCount ? 0 : value;
		}
	}

	public abstract class InputControl {
		internal readonly List<InputControl> m_Children = new List<InputControl>();

		public string name { get; internal set; }
		public string displayName { get; internal set; }
		public string shortDisplayName { get; internal set; }
		public InputDevice device { get; internal set; }
		public InputControl parent { get; internal set; }

		public string path {
			get { return parent == null ? "/" + name : parent.path + "/" + name; }
		}

		public virtual string layout {
			get {
				string typeName = GetType().Name;
				return typeName.EndsWith("Control") ? typeName.Substring(0, typeName.Length - "Control".Length) : typeName;
			}
		}

		// The path below the device, e.g. "leftStick/up".
		internal string localPath {
			get {
				if (parent == null) {
					return string.Empty;
				}
				string parentPath = parent.localPath;
				return parentPath.Length == 0 ? name : parentPath + "/" + name;
			}
		}

		public InputControl TryGetChildControl(string path) {
			InputControl current = this;
			// Only plain child names are matched here, ignoring case, and empty parts are skipped.
			// Unity's control paths also accept wildcards and layout or usage parts.
			foreach (var part in path.Split('/')) {
				if (part.Length == 0) {
					continue;
				}
				InputControl next = null;
				foreach (var child in current.m_Children) {
					if (string.Equals(child.name, part, StringComparison.OrdinalIgnoreCase)) {
						next = child;
						break;
					}
				}
				if (next == null) {
					return null;
				}
				current = next;
			}
			return current;
		}

		internal T AddChild<T>(T control, string childName, string childDisplayName) where T : InputControl {
			control.name = childName;
			control.displayName = childDisplayName;
			control.shortDisplayName = childDisplayName;
			control.parent = this;
			control.device = device;
			m_Children.Add(control);
			control.OnAdded();
			return control;
		}

		internal virtual void OnAdded() { }

		// How far the control is actuated: 0 at rest, 1 fully.
		public abstract float EvaluateMagnitude();

		internal abstract float EvaluateMagnitudeAtFrameStart();

		internal IEnumerable<InputControl> SelfAndDescendants() {
			yield return this;
			foreach (var child in m_Children) {
				foreach (var c in child.SelfAndDescendants()) {
					yield return c;
				}
			}
		}

		public override string ToString() {
			return layout + ":" + path;
		}
	}

	public abstract class InputControl<TValue> : InputControl where TValue : struct {
		public abstract TValue ReadValue();
	}

	public class AxisControl : InputControl<float> {
		internal readonly ControlState state = new ControlState();

		public override float ReadValue() {
			return state.Read();
		}

		internal float ReadValueAtFrameStart() {
			return state.ReadAtFrameStart();
		}

		public override float EvaluateMagnitude() {
			return Mathf.Abs(ReadValue());
		}

		internal override float EvaluateMagnitudeAtFrameStart() {
			return Mathf.Abs(state.ReadAtFrameStart());
		}

		internal virtual void SetValue(float v) {
			state.Set(v);
		}
	}

	public class ButtonControl : AxisControl {
		internal const float s_DefaultPressPoint = 0.5f;

		public float pressPoint = -1;

		public float pressPointOrDefault {
			// Falls back to a fixed 0.5 in this stub. Unity falls back to
			// InputSystem.settings.defaultButtonPressPoint, which is 0.5 unless it has been
			// changed.
			get { return pressPoint > 0 ? pressPoint : s_DefaultPressPoint; }
		}

		public bool wasPressedThisFrame {
			get {
				state.Sync();
				return state.changedFrame == Time.frameCount && ReadValueAtFrameStart() < pressPointOrDefault && ReadValue() >= pressPointOrDefault;
			}
		}

		internal bool IsValuePressed(float v) {
			return v >= pressPointOrDefault;
		}
	}

	public class KeyControl : ButtonControl {
		public Key keyCode { get; internal set; }
	}

	public class AnyKeyControl : ButtonControl { }

	public class Vector2Control : InputControl<Vector2> {
		public AxisControl x { get; private set; }
		public AxisControl y { get; private set; }

		internal override void OnAdded() {
			x = AddChild(new AxisControl(), "x", displayName + " X");
			y = AddChild(new AxisControl(), "y", displayName + " Y");
		}

		public override Vector2 ReadValue() {
			return new Vector2(x.ReadValue(), y.ReadValue());
		}

		internal virtual Vector2 ReadValueAtFrameStart() {
			return new Vector2(x.ReadValueAtFrameStart(), y.ReadValueAtFrameStart());
		}

		internal virtual Vector2 ReadLatest() {
			return new Vector2(x.state.Latest(), y.state.Latest());
		}

		public override float EvaluateMagnitude() {
			return ReadValue().magnitude;
		}

		internal override float EvaluateMagnitudeAtFrameStart() {
			return ReadValueAtFrameStart().magnitude;
		}

		internal virtual void SetValue(Vector2 v) {
			x.SetValue(v.x);
			y.SetValue(v.y);
		}

		internal void SetResetEachFrame() {
			x.state.resetEachFrame = true;
			y.state.resetEachFrame = true;
		}
	}

	public class StickControl : Vector2Control {
		public ButtonControl up { get; private set; }
		public ButtonControl down { get; private set; }
		public ButtonControl left { get; private set; }
		public ButtonControl right { get; private set; }

		internal override void OnAdded() {
			base.OnAdded();
			up = AddChild(new ButtonControl(), "up", displayName + " Up");
			down = AddChild(new ButtonControl(), "down", displayName + " Down");
			left = AddChild(new ButtonControl(), "left", displayName + " Left");
			right = AddChild(new ButtonControl(), "right", displayName + " Right");
		}

		internal override void SetValue(Vector2 v) {
			base.SetValue(v);
			up.SetValue(Mathf.Max(0, v.y));
			down.SetValue(Mathf.Max(0, -v.y));
			left.SetValue(Mathf.Max(0, -v.x));
			right.SetValue(Mathf.Max(0, v.x));
		}
	}

	// The d-pad's vector comes from its four buttons.
	public class DpadControl : Vector2Control {
		public ButtonControl up { get; private set; }
		public ButtonControl down { get; private set; }
		public ButtonControl left { get; private set; }
		public ButtonControl right { get; private set; }

		internal override void OnAdded() {
			base.OnAdded();
			up = AddChild(new ButtonControl(), "up", displayName + " Up");
			down = AddChild(new ButtonControl(), "down", displayName + " Down");
			left = AddChild(new ButtonControl(), "left", displayName + " Left");
			right = AddChild(new ButtonControl(), "right", displayName + " Right");
		}

		internal static Vector2 MakeDpadVector(float up, float down, float left, float right) {
			var v = new Vector2(right - left, up - down);
			return v.sqrMagnitude > 1 ? v.normalized : v;
		}

		public override Vector2 ReadValue() {
			return MakeDpadVector(up.ReadValue(), down.ReadValue(), left.ReadValue(), right.ReadValue());
		}

		internal override Vector2 ReadValueAtFrameStart() {
			return MakeDpadVector(up.ReadValueAtFrameStart(), down.ReadValueAtFrameStart(), left.ReadValueAtFrameStart(), right.ReadValueAtFrameStart());
		}

		internal override Vector2 ReadLatest() {
			return MakeDpadVector(up.state.Latest(), down.state.Latest(), left.state.Latest(), right.state.Latest());
		}

		internal override void SetValue(Vector2 v) {
			base.SetValue(v);
			up.SetValue(v.y > 0.5f ? 1 : 0);
			down.SetValue(v.y < -0.5f ? 1 : 0);
			left.SetValue(v.x < -0.5f ? 1 : 0);
			right.SetValue(v.x > 0.5f ? 1 : 0);
		}
	}
}
