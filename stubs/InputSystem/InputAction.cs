// Stand-in for UnityEngine.InputSystem (InputAction): reads the controls its effective bindings name, with composites
// ("2DVector"/"Dpad" with up/down/left/right parts, "1DAxis") giving a combined value. An action switched on in a
// frame reports no press or release of that frame, as the frame's input was read before.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem {
	public enum InputActionType { Value, Button, PassThrough }

	public sealed class InputAction {
		/// <summary>
		/// This fixed point is used for both press and release, whereas Unity takes the press point
		/// from InputSystem.settings (0.5 by default) and releases below the press point times
		/// buttonReleaseThreshold (0.75 by default).
		/// </summary>
		internal const float k_PressPoint = 0.5f;

		internal string m_Name;
		internal InputActionType m_Type;
		internal string m_Id;
		internal string m_ExpectedControlType;
		/// <summary>
		/// Processors and interactions are kept but not used when values are read, unlike Unity,
		/// where processors change the value and interactions decide when the action performs.
		/// </summary>
		internal string m_Processors;
		internal string m_Interactions;
		internal InputActionMap m_ActionMap;
		internal readonly List<InputBinding> m_Bindings = new List<InputBinding>();
		private bool m_Enabled;
		// The frame the action was last switched on: the input of that frame was read before, so it
		// reports no press, release or perform in it.
		private int m_EnabledFrame = int.MinValue;

		public InputAction(string name = null, InputActionType type = default, string binding = null, string interactions = null, string processors = null, string expectedControlType = null) {
			m_Name = name;
			m_Type = type;
			m_Interactions = interactions;
			m_Processors = processors;
			m_ExpectedControlType = expectedControlType;
			m_Id = Guid.NewGuid().ToString();
			if (!string.IsNullOrEmpty(binding)) {
				var b = new InputBinding(binding, name, string.Empty, string.Empty, string.Empty, string.Empty);
				b.m_IdString = Guid.NewGuid().ToString();
				m_Bindings.Add(b);
			}
		}

		public string name {
			get { return m_Name; }
		}

		public InputActionMap actionMap {
			get { return m_ActionMap; }
		}

		public bool enabled {
			get { return m_Enabled; }
		}

		public ReadOnlyArray<InputBinding> bindings {
			get { return new ReadOnlyArray<InputBinding>(m_Bindings); }
		}

		public void Enable() {
			if (!m_Enabled) {
				m_EnabledFrame = Time.frameCount;
			}
			m_Enabled = true;
		}

		public void Disable() {
			m_Enabled = false;
		}

		// ---- reading ----

		private struct Source {
			public Vector2 now;
			public Vector2 start;
			public bool isVector;
			public InputControl control;
		}

		private List<Source> CollectSources() {
			var list = new List<Source>();
			for (int i = 0; i < m_Bindings.Count; i++) {
				var b = m_Bindings[i];
				if (b.isComposite) {
					i = CollectComposite(i, list);
					continue;
				}
				if (b.isPartOfComposite) {
					continue;
				}
				foreach (var control in InputSystem.FindControls(b.effectivePath)) {
					if (control is Vector2Control v) {
						list.Add(new Source { now = v.ReadValue(), start = v.ReadValueAtFrameStart(), isVector = true, control = v });
					} else if (control is AxisControl a) {
						list.Add(new Source { now = new Vector2(a.ReadValue(), 0), start = new Vector2(a.ReadValueAtFrameStart(), 0), isVector = false, control = a });
					}
				}
			}
			return list;
		}

		// Reads the parts that follow composite binding `index`; returns the index of the last part.
		private int CollectComposite(int index, List<Source> list) {
			string compositeName = m_Bindings[index].effectivePath ?? string.Empty;
			int paren = compositeName.IndexOf('(');
			string parameters = paren >= 0 ? compositeName.Substring(paren) : string.Empty;
			if (paren >= 0) {
				compositeName = compositeName.Substring(0, paren);
			}
			compositeName = compositeName.Trim().ToLowerInvariant();

			var partsNow = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
			var partsStart = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
			InputControl activePart = null;
			float activeMagnitude = 0;
			int last = index;
			for (int j = index + 1; j < m_Bindings.Count && m_Bindings[j].isPartOfComposite; j++) {
				last = j;
				var part = m_Bindings[j];
				string partName = part.name ?? string.Empty;
				partsNow.TryGetValue(partName, out float now);
				partsStart.TryGetValue(partName, out float start);
				foreach (var control in InputSystem.FindControls(part.effectivePath)) {
					float m = control.EvaluateMagnitude();
					if (m > now) {
						now = m;
					}
					start = Mathf.Max(start, control.EvaluateMagnitudeAtFrameStart());
					if (m > activeMagnitude) {
						activeMagnitude = m;
						activePart = control;
					}
				}
				partsNow[partName] = now;
				partsStart[partName] = start;
			}

			Func<Dictionary<string, float>, string, float> get = (d, key) => d.TryGetValue(key, out float v) ? v : 0;
			var source = new Source { control = activePart };
			if (compositeName == "2dvector" || compositeName == "dpad") {
				// Mode 2 (Digital) keeps diagonals as they are; the default (DigitalNormalized) makes them unit length.
				bool normalize = !parameters.Replace(" ", string.Empty).Contains("mode=2");
				Func<Dictionary<string, float>, Vector2> vec = d => {
					var v = new Vector2(get(d, "right") - get(d, "left"), get(d, "up") - get(d, "down"));
					return normalize && v.sqrMagnitude > 0 ? v.normalized : v;
				};
				source.now = vec(partsNow);
				source.start = vec(partsStart);
				source.isVector = true;
			} else if (compositeName == "1daxis" || compositeName == "axis") {
				// The minValue, maxValue and whichSideWins parameters of Unity's 1D axis composite
				// are ignored here.
				source.now = new Vector2(get(partsNow, "positive") - get(partsNow, "negative"), 0);
				source.start = new Vector2(get(partsStart, "positive") - get(partsStart, "negative"), 0);
			} else if (compositeName == "buttonwithonemodifier" || compositeName == "onemodifier") {
				source.now = new Vector2(get(partsNow, "modifier") >= k_PressPoint ? get(partsNow, "button") : 0, 0);
				source.start = new Vector2(get(partsStart, "modifier") >= k_PressPoint ? get(partsStart, "button") : 0, 0);
			} else {
				float now = 0, start = 0;
				foreach (var v in partsNow.Values) {
					now = Mathf.Max(now, v);
				}
				foreach (var v in partsStart.Values) {
					start = Mathf.Max(start, v);
				}
				source.now = new Vector2(now, 0);
				source.start = new Vector2(start, 0);
			}
			list.Add(source);
			return last;
		}

		private static Source? Best(List<Source> sources, bool vectorsOnly) {
			Source? best = null;
			foreach (var s in sources) {
				if (vectorsOnly && !s.isVector) {
					continue;
				}
				if (best == null || s.now.magnitude > best.Value.now.magnitude) {
					best = s;
				}
			}
			return best;
		}

		/// <summary>
		/// Unsupported types give default and values convert between Vector2 and float, whereas
		/// Unity throws when TValue does not match the bound control's value type.
		/// </summary>
		public TValue ReadValue<TValue>() where TValue : struct {
			if (!m_Enabled) {
				return default;
			}
			var sources = CollectSources();
			object result;
			if (typeof(TValue) == typeof(Vector2)) {
				var best = Best(sources, true);
				result = best.HasValue ? best.Value.now : Vector2.zero;
			} else if (typeof(TValue) == typeof(float)) {
				var best = Best(sources, false);
				result = !best.HasValue ? 0f : best.Value.isVector ? best.Value.now.magnitude : best.Value.now.x;
			} else if (typeof(TValue) == typeof(bool)) {
				result = IsPressed();
			} else if (typeof(TValue) == typeof(Vector3)) {
				var best = Best(sources, true);
				result = best.HasValue ? (Vector3)best.Value.now : Vector3.zero;
			} else {
				return default;
			}
			return (TValue)result;
		}

		private void PressStates(out bool now, out bool start) {
			now = false;
			start = false;
			if (!m_Enabled) {
				return;
			}
			foreach (var s in CollectSources()) {
				if (s.now.magnitude >= k_PressPoint) {
					now = true;
				}
				if (s.start.magnitude >= k_PressPoint) {
					start = true;
				}
			}
		}

		public bool IsPressed() {
			PressStates(out bool now, out bool _);
			return now;
		}

		public bool WasPressedThisFrame() {
			PressStates(out bool now, out bool start);
			return now && !start && m_EnabledFrame != Time.frameCount;
		}

		public bool WasReleasedThisFrame() {
			PressStates(out bool now, out bool start);
			return !now && start && m_EnabledFrame != Time.frameCount;
		}

		public override string ToString() {
			string actionName = m_Name ?? "<Unnamed>";
			return m_ActionMap != null ? m_ActionMap.name + "/" + actionName : actionName;
		}
	}
}
