// Stand-in for UnityEngine.InputSystem (InputActionAsset, InputControlScheme): action maps and control schemes read
// from the .inputactions JSON format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem {
	public struct InputControlScheme {
		public struct DeviceRequirement {
			public string controlPath { get; set; }
			public bool isOptional { get; set; }
			public bool isOR { get; set; }
		}

		private readonly DeviceRequirement[] m_DeviceRequirements;

		public InputControlScheme(string name, IEnumerable<DeviceRequirement> devices = null, string bindingGroup = null) {
			this.name = name;
			this.bindingGroup = string.IsNullOrEmpty(bindingGroup) ? name : bindingGroup;
			m_DeviceRequirements = devices == null ? new DeviceRequirement[0] : new List<DeviceRequirement>(devices).ToArray();
		}

		public string name { get; }
		public string bindingGroup { get; set; }

		public ReadOnlyArray<DeviceRequirement> deviceRequirements {
			get { return new ReadOnlyArray<DeviceRequirement>(m_DeviceRequirements ?? new DeviceRequirement[0]); }
		}
	}

	public class InputActionAsset : ScriptableObject, IEnumerable<InputAction> {
		internal readonly List<InputActionMap> m_ActionMaps = new List<InputActionMap>();
		internal readonly List<InputControlScheme> m_ControlSchemes = new List<InputControlScheme>();

		public ReadOnlyArray<InputControlScheme> controlSchemes {
			get { return new ReadOnlyArray<InputControlScheme>(m_ControlSchemes); }
		}

		public InputAction this[string actionNameOrId] {
			get {
				var action = FindAction(actionNameOrId);
				if (action == null) {
					throw new KeyNotFoundException("Cannot find action '" + actionNameOrId + "' in '" + this + "'");
				}
				return action;
			}
		}

		internal void AddMapInternal(InputActionMap map) {
			map.m_Asset = this;
			m_ActionMaps.Add(map);
		}

		// "Map/Action" looks in that map only; a plain name searches every map in order.
		public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) {
			if (actionNameOrId == null) {
				throw new ArgumentNullException(nameof(actionNameOrId));
			}
			int slash = actionNameOrId.IndexOf('/');
			if (slash > 0) {
				var map = FindActionMap(actionNameOrId.Substring(0, slash));
				var action = map?.FindAction(actionNameOrId.Substring(slash + 1));
				if (action != null) {
					return action;
				}
			} else {
				foreach (var map in m_ActionMaps) {
					var action = map.FindAction(actionNameOrId);
					if (action != null) {
						return action;
					}
				}
			}
			if (throwIfNotFound) {
				throw new ArgumentException("No action '" + actionNameOrId + "' in '" + this + "'", nameof(actionNameOrId));
			}
			return null;
		}

		public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false) {
			if (nameOrId == null) {
				throw new ArgumentNullException(nameof(nameOrId));
			}
			string id = nameOrId.Trim('{', '}');
			foreach (var map in m_ActionMaps) {
				if (string.Equals(map.name, nameOrId, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(map.m_Id, id, StringComparison.OrdinalIgnoreCase)) {
					return map;
				}
			}
			if (throwIfNotFound) {
				throw new ArgumentException("Cannot find action map '" + nameOrId + "' in '" + this + "'", nameof(nameOrId));
			}
			return null;
		}

		public IEnumerator<InputAction> GetEnumerator() {
			foreach (var map in m_ActionMaps) {
				foreach (var action in map.m_Actions) {
					yield return action;
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		// ---- JSON ----

		public static InputActionAsset FromJson(string json) {
			var asset = CreateInstance<InputActionAsset>();
			asset.LoadFromJson(json);
			return asset;
		}

		private static string Str(JsonElement e, string property, string fallback = "") {
			if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty(property, out var p) && p.ValueKind == JsonValueKind.String) {
				return p.GetString();
			}
			return fallback;
		}

		private static bool Bool(JsonElement e, string property) {
			return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(property, out var p)
				&& (p.ValueKind == JsonValueKind.True || (p.ValueKind == JsonValueKind.String && p.GetString() == "true"));
		}

		private static IEnumerable<JsonElement> Items(JsonElement e, string property) {
			if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty(property, out var p) && p.ValueKind == JsonValueKind.Array) {
				foreach (var item in p.EnumerateArray()) {
					yield return item;
				}
			}
		}

		public void LoadFromJson(string json) {
			m_ActionMaps.Clear();
			m_ControlSchemes.Clear();
			var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
			using (var doc = JsonDocument.Parse(json, options)) {
				var root = doc.RootElement;
				name = Str(root, "name", name);
				foreach (var mapJson in Items(root, "maps")) {
					var map = new InputActionMap(Str(mapJson, "name"));
					string mapId = Str(mapJson, "id");
					if (!string.IsNullOrEmpty(mapId)) {
						map.m_Id = mapId;
					}
					AddMapInternal(map);
					foreach (var actionJson in Items(mapJson, "actions")) {
						InputActionType type;
						if (!Enum.TryParse(Str(actionJson, "type", "Value"), true, out type)) {
							type = InputActionType.Value;
						}
						var action = new InputAction(Str(actionJson, "name"), type, null, Str(actionJson, "interactions"),
							Str(actionJson, "processors"), Str(actionJson, "expectedControlType", Str(actionJson, "expectedControlLayout")));
						string actionId = Str(actionJson, "id");
						if (!string.IsNullOrEmpty(actionId)) {
							action.m_Id = actionId;
						}
						map.AddActionInternal(action);
					}
					foreach (var bindingJson in Items(mapJson, "bindings")) {
						string actionName = Str(bindingJson, "action");
						var action = map.FindAction(actionName);
						if (action == null && actionName.Contains("/")) {
							action = FindAction(actionName);
						}
						// A binding whose action cannot be found is dropped, whereas Unity keeps
						// it in the map's binding list.
						if (action == null) {
							continue;
						}
						var binding = new InputBinding(Str(bindingJson, "path"), actionName, Str(bindingJson, "groups"),
							Str(bindingJson, "processors"), Str(bindingJson, "interactions"), Str(bindingJson, "name"));
						string id = Str(bindingJson, "id");
						binding.m_IdString = string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString() : id;
						binding.isComposite = Bool(bindingJson, "isComposite");
						binding.isPartOfComposite = Bool(bindingJson, "isPartOfComposite");
						action.m_Bindings.Add(binding);
					}
				}
				foreach (var schemeJson in Items(root, "controlSchemes")) {
					var requirements = new List<InputControlScheme.DeviceRequirement>();
					foreach (var deviceJson in Items(schemeJson, "devices")) {
						requirements.Add(new InputControlScheme.DeviceRequirement {
							controlPath = Str(deviceJson, "devicePath"),
							isOptional = Bool(deviceJson, "isOptional"),
							isOR = Bool(deviceJson, "isOR"),
						});
					}
					m_ControlSchemes.Add(new InputControlScheme(Str(schemeJson, "name"), requirements, Str(schemeJson, "bindingGroup")));
				}
			}
		}

		public override string ToString() {
			return name;
		}
	}
}
