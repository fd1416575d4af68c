// Stand-in for UnityEngine.InputSystem (InputActionRebindingExtensions): binding indices, display strings, binding
// overrides (applied, removed, saved to and loaded from JSON) and interactive rebinding.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.InputSystem {
	public static class InputActionRebindingExtensions {
		/// <summary>
		/// Only two of the public enum's flags exist here, with the same bit values; Unity also
		/// defines DontUseShortDisplayNames (1 &lt;&lt; 0) and DontIncludeInteractions (1 &lt;&lt;
		/// 2), which this stub lacks.
		/// </summary>
		[Flags]
		public enum DisplayStringOptions {
			DontOmitDevice = 1 << 1,
			IgnoreBindingOverrides = 1 << 3,
		}

		// ---- binding indices ----

		public static int GetBindingIndex(this InputAction action, InputBinding bindingMask) {
			for (int i = 0; i < action.m_Bindings.Count; i++) {
				if (bindingMask.Matches(action.m_Bindings[i])) {
					return i;
				}
			}
			return -1;
		}

		public static int GetBindingIndex(this InputAction action, string group = default, string path = default) {
			return action.GetBindingIndex(new InputBinding { groups = group, path = path });
		}

		// ---- display strings ----

		public static string GetBindingDisplayString(this InputAction action, int bindingIndex, DisplayStringOptions options = default) {
			return action.GetBindingDisplayString(bindingIndex, out _, out _, options);
		}

		// A composite shows its parts joined by "/" (e.g. "W/S/A/D"); a part or a plain binding shows its control's
		// display name, e.g. "Space" or "A". An empty path shows as "".
		public static string GetBindingDisplayString(this InputAction action, int bindingIndex, out string deviceLayoutName, out string controlPath, DisplayStringOptions options = default) {
			deviceLayoutName = null;
			controlPath = null;
			if (bindingIndex < 0 || bindingIndex >= action.m_Bindings.Count) {
				throw new ArgumentOutOfRangeException(nameof(bindingIndex));
			}
			var binding = action.m_Bindings[bindingIndex];
			if (binding.isComposite) {
				var parts = new List<string>();
				for (int j = bindingIndex + 1; j < action.m_Bindings.Count && action.m_Bindings[j].isPartOfComposite; j++) {
					string part = action.GetBindingDisplayString(j, options);
					if (!string.IsNullOrEmpty(part)) {
						parts.Add(part);
					}
				}
				return string.Join("/", parts);
			}
			string path = (options & DisplayStringOptions.IgnoreBindingOverrides) != 0 ? binding.path : binding.effectivePath;
			if (string.IsNullOrEmpty(path)) {
				return string.Empty;
			}
			deviceLayoutName = InputControlPath.TryGetDeviceLayout(path);
			controlPath = InputControlPath.ControlPart(path);
			string text = InputControlPath.ToHumanReadableString(path);
			if ((options & DisplayStringOptions.DontOmitDevice) != 0 && deviceLayoutName != null) {
				text += " [" + deviceLayoutName + "]";
			}
			return text;
		}

		// ---- overrides ----

		public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path) {
			if (bindingIndex < 0 || bindingIndex >= action.m_Bindings.Count) {
				throw new ArgumentOutOfRangeException(nameof(bindingIndex));
			}
			var b = action.m_Bindings[bindingIndex];
			b.overridePath = path;
			action.m_Bindings[bindingIndex] = b;
		}

		public static void RemoveBindingOverride(this InputAction action, int bindingIndex) {
			if (bindingIndex < 0 || bindingIndex >= action.m_Bindings.Count) {
				throw new ArgumentOutOfRangeException(nameof(bindingIndex));
			}
			var b = action.m_Bindings[bindingIndex];
			b.RemoveOverrides();
			action.m_Bindings[bindingIndex] = b;
		}

		public static void RemoveAllBindingOverrides(this InputAction action) {
			for (int i = 0; i < action.m_Bindings.Count; i++) {
				action.RemoveBindingOverride(i);
			}
		}

		// ---- saving and loading overrides ----
		// The format is the input system's: {"bindings":[{"action":"Map/Action","id":"...","path":"...","interactions":"","processors":""}]}
		// with one entry per binding that has an override.

		private static string SaveOverrides(IEnumerable<InputAction> actions) {
			using (var stream = new MemoryStream()) {
				var writerOptions = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
				using (var writer = new Utf8JsonWriter(stream, writerOptions)) {
					writer.WriteStartObject();
					writer.WriteStartArray("bindings");
					foreach (var action in actions) {
						foreach (var b in action.m_Bindings) {
							if (!b.hasOverrides) {
								continue;
							}
							writer.WriteStartObject();
							writer.WriteString("action", action.ToString());
							writer.WriteString("id", b.m_IdString ?? string.Empty);
							writer.WriteString("path", b.overridePath ?? string.Empty);
							writer.WriteString("interactions", b.overrideInteractions ?? string.Empty);
							writer.WriteString("processors", b.overrideProcessors ?? string.Empty);
							writer.WriteEndObject();
						}
					}
					writer.WriteEndArray();
					writer.WriteEndObject();
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static void LoadOverrides(IEnumerable<InputAction> actions, string json, bool removeExisting) {
			var list = new List<InputAction>(actions);
			if (removeExisting) {
				foreach (var action in list) {
					action.RemoveAllBindingOverrides();
				}
			}
			if (string.IsNullOrEmpty(json)) {
				return;
			}
			using (var doc = JsonDocument.Parse(json)) {
				var root = doc.RootElement;
				JsonElement entries;
				if (root.ValueKind == JsonValueKind.Array) {
					entries = root;
				} else if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("bindings", out var b) && b.ValueKind == JsonValueKind.Array) {
					entries = b;
				} else {
					return;
				}
				foreach (var entry in entries.EnumerateArray()) {
					string id = Str(entry, "id");
					string actionName = Str(entry, "action");
					string path = Str(entry, "path");
					string interactions = Str(entry, "interactions");
					string processors = Str(entry, "processors");
					ApplySaved(list, id, actionName, path, interactions, processors);
				}
			}
		}

		private static void ApplySaved(List<InputAction> actions, string id, string actionName, string path, string interactions, string processors) {
			foreach (var action in actions) {
				for (int i = 0; i < action.m_Bindings.Count; i++) {
					var b = action.m_Bindings[i];
					if (string.IsNullOrEmpty(id) || !string.Equals(b.m_IdString, id, StringComparison.OrdinalIgnoreCase)) {
						continue;
					}
					b.overridePath = path;
					b.overrideInteractions = string.IsNullOrEmpty(interactions) ? null : interactions;
					b.overrideProcessors = string.IsNullOrEmpty(processors) ? null : processors;
					action.m_Bindings[i] = b;
					return;
				}
			}
		}

		private static string Str(JsonElement e, string property) {
			if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty(property, out var p) && p.ValueKind == JsonValueKind.String) {
				return p.GetString();
			}
			return null;
		}

		public static string SaveBindingOverridesAsJson(this InputActionAsset actions) {
			return SaveOverrides(actions);
		}

		public static void LoadBindingOverridesFromJson(this InputActionAsset actions, string json, bool removeExisting = true) {
			LoadOverrides(actions, json, removeExisting);
		}

		// ---- interactive rebinding ----

		public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1) {
			// Unity's version also excludes pointer position and delta, touch position and delta
			// and mouse click count, waits briefly for a better match and suppresses matching
			// events; this stub starts from an operation with no exclusions and no wait, so only
			// paths added by the caller or by a control scheme filter the press.
			var op = new RebindingOperation().WithAction(action);
			if (bindingIndex >= 0) {
				op.WithTargetBinding(bindingIndex);
				var groups = action.m_Bindings[bindingIndex].groups;
				var asset = action.actionMap?.asset;
				if (asset != null && !string.IsNullOrEmpty(groups)) {
					foreach (var scheme in asset.controlSchemes) {
						if (Array.Exists(groups.Split(';'), g => string.Equals(g, scheme.bindingGroup, StringComparison.OrdinalIgnoreCase))) {
							foreach (var requirement in scheme.deviceRequirements) {
								op.WithControlsHavingToMatchPath(requirement.controlPath);
							}
						}
					}
				}
			}
			return op;
		}

		// Waits for a button press (set through the controls), then applies it as an override on the target binding.
		// A target binding in a control scheme's group only takes controls of that scheme's devices.
		// A press on a control named by WithCancelingThrough cancels; controls named by WithControlsExcluding (or below
		// them) are ignored.
		public sealed class RebindingOperation : IDisposable {
			private static readonly List<RebindingOperation> s_Active = new List<RebindingOperation>();

			private InputAction m_Action;
			private int m_TargetBindingIndex = -1;
			private string m_BindingGroup;
			private readonly List<string> m_ExcludePaths = new List<string>();
			private readonly List<string> m_IncludePaths = new List<string>();
			private readonly List<string> m_CancelPaths = new List<string>();
			private float m_Timeout;
			private bool m_GeneralizePath = true;
			private Action<RebindingOperation> m_OnComplete;
			private Action<RebindingOperation> m_OnCancel;
			private Action<RebindingOperation> m_OnPotentialMatch;
			private Action<RebindingOperation, string> m_OnApplyBinding;
			private readonly List<InputControl> m_Candidates = new List<InputControl>();

			public InputControl selectedControl { get; private set; }
			public bool started { get; private set; }
			public bool completed { get; private set; }
			public bool canceled { get; private set; }
			public double startTime { get; private set; }

			public RebindingOperation WithAction(InputAction action) {
				m_Action = action;
				return this;
			}

			public RebindingOperation WithTargetBinding(int bindingIndex) {
				m_TargetBindingIndex = bindingIndex;
				return this;
			}

			public RebindingOperation WithControlsExcluding(string path) {
				if (!string.IsNullOrEmpty(path)) {
					m_ExcludePaths.Add(path);
				}
				return this;
			}

			public RebindingOperation WithControlsHavingToMatchPath(string path) {
				if (!string.IsNullOrEmpty(path)) {
					m_IncludePaths.Add(path);
				}
				return this;
			}

			public RebindingOperation WithCancelingThrough(string binding) {
				if (!string.IsNullOrEmpty(binding)) {
					m_CancelPaths.Add(binding);
				}
				return this;
			}

			public RebindingOperation OnComplete(Action<RebindingOperation> callback) {
				m_OnComplete = callback;
				return this;
			}

			public RebindingOperation OnCancel(Action<RebindingOperation> callback) {
				m_OnCancel = callback;
				return this;
			}

			/// <summary>
			/// This stub does not check whether the action is enabled, while Unity throws
			/// InvalidOperationException when a rebind starts on an enabled action, so a call that
			/// passes here may throw there.
			/// </summary>
			public RebindingOperation Start() {
				if (started) {
					return this;
				}
				if (m_Action == null) {
					throw new InvalidOperationException("Must set action to rebind before starting rebind");
				}
				started = true;
				completed = false;
				canceled = false;
				startTime = Time.realtimeSinceStartup;
				if (!s_Active.Contains(this)) {
					s_Active.Add(this);
				}
				return this;
			}

			public void Cancel() {
				if (!started || completed || canceled) {
					return;
				}
				canceled = true;
				s_Active.Remove(this);
				m_OnCancel?.Invoke(this);
			}

			public void Complete() {
				if (!started || completed || canceled) {
					return;
				}
				if (selectedControl != null) {
					string path = m_GeneralizePath ? GeneratePath(selectedControl) : selectedControl.path;
					if (m_OnApplyBinding != null) {
						m_OnApplyBinding(this, path);
					} else {
						int index = TargetIndex();
						if (index >= 0) {
							m_Action.ApplyBindingOverride(index, path);
						}
					}
				}
				completed = true;
				s_Active.Remove(this);
				m_OnComplete?.Invoke(this);
			}

			public void Dispose() {
				s_Active.Remove(this);
				m_Candidates.Clear();
			}

			private int TargetIndex() {
				if (m_TargetBindingIndex >= 0) {
					return m_TargetBindingIndex;
				}
				if (m_BindingGroup != null) {
					return m_Action.GetBindingIndex(m_BindingGroup);
				}
				for (int i = 0; i < m_Action.m_Bindings.Count; i++) {
					if (!m_Action.m_Bindings[i].isComposite) {
						return i;
					}
				}
				return -1;
			}

			// "<Gamepad>/buttonSouth" rather than the device's own name or its more specific layout.
			private static string GeneratePath(InputControl control) {
				return "<" + control.device.baseLayout + ">/" + control.localPath;
			}

			private static bool AnyMatch(List<string> paths, InputControl control) {
				foreach (var p in paths) {
					if (InputControlPath.MatchesPrefix(p, control)) {
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Unity's operation gathers candidate controls, scores them by actuation and can wait
			/// for more input before completing; this stub takes the first button press that gets
			/// past the cancel, exclude and must-match filters and completes at once.
			/// </summary>
			private void OnPress(ButtonControl control) {
				if (!started || completed || canceled) {
					return;
				}
				if (m_Timeout > 0 && Time.realtimeSinceStartup - startTime > m_Timeout) {
					Cancel();
					return;
				}
				if (AnyMatch(m_CancelPaths, control)) {
					Cancel();
					return;
				}
				if (control is AnyKeyControl || AnyMatch(m_ExcludePaths, control)) {
					return;
				}
				if (m_IncludePaths.Count > 0 && !AnyMatch(m_IncludePaths, control)) {
					return;
				}
				m_Candidates.Clear();
				m_Candidates.Add(control);
				selectedControl = control;
				m_OnPotentialMatch?.Invoke(this);
				if (!completed && !canceled) {
					Complete();
				}
			}

			internal static void NotifyPress(ButtonControl control) {
				foreach (var op in s_Active.ToArray()) {
					op.OnPress(control);
				}
			}

			internal static void CancelAllActive() {
				foreach (var op in s_Active.ToArray()) {
					op.Cancel();
				}
				s_Active.Clear();
			}
		}
	}
}
