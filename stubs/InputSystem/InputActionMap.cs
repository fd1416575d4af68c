// Stand-in for UnityEngine.InputSystem (InputActionMap): a named set of actions.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem {
	public sealed class InputActionMap : IEnumerable<InputAction> {
		internal string m_Name;
		internal string m_Id;
		internal InputActionAsset m_Asset;
		internal readonly List<InputAction> m_Actions = new List<InputAction>();

		public InputActionMap(string name = null) {
			m_Name = name;
			m_Id = Guid.NewGuid().ToString();
		}

		public string name {
			get { return m_Name; }
		}

		public Guid id {
			get { return new Guid(m_Id); }
		}

		public InputActionAsset asset {
			get { return m_Asset; }
		}

		public ReadOnlyArray<InputAction> actions {
			get { return new ReadOnlyArray<InputAction>(m_Actions); }
		}

		public ReadOnlyArray<InputBinding> bindings {
			get {
				var list = new List<InputBinding>();
				foreach (var a in m_Actions) {
					list.AddRange(a.m_Bindings);
				}
				return new ReadOnlyArray<InputBinding>(list);
			}
		}

		public bool enabled {
			get { return m_Actions.Exists(a => a.enabled); }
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

		public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) {
			if (actionNameOrId == null) {
				throw new ArgumentNullException(nameof(actionNameOrId));
			}
			string id = actionNameOrId.Trim('{', '}');
			foreach (var a in m_Actions) {
				if (string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(a.m_Id, id, StringComparison.OrdinalIgnoreCase)) {
					return a;
				}
			}
			if (throwIfNotFound) {
				throw new ArgumentException("No action '" + actionNameOrId + "' in '" + this + "'", nameof(actionNameOrId));
			}
			return null;
		}

		public void Enable() {
			foreach (var a in m_Actions) {
				a.Enable();
			}
		}

		public void Disable() {
			foreach (var a in m_Actions) {
				a.Disable();
			}
		}

		internal void AddActionInternal(InputAction action) {
			action.m_ActionMap = this;
			m_Actions.Add(action);
		}

		public IEnumerator<InputAction> GetEnumerator() {
			return m_Actions.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		public override string ToString() {
			return m_Asset != null ? m_Asset.name + ":" + m_Name : m_Name ?? "<Unnamed Action Map>";
		}
	}

	public static class InputActionSetupExtensions {
		public static InputActionMap AddActionMap(this InputActionAsset asset, string name) {
			var map = new InputActionMap(name);
			asset.AddMapInternal(map);
			return map;
		}

		public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = default, string binding = null,
			string interactions = null, string processors = null, string groups = null, string expectedControlLayout = null) {
			var action = new InputAction(name, type, null, interactions, processors, expectedControlLayout);
			map.AddActionInternal(action);
			if (!string.IsNullOrEmpty(binding)) {
				action.AddBinding(binding, groups: groups);
			}
			return action;
		}

		public static int AddBinding(this InputAction action, string path, string interactions = null, string processors = null, string groups = null) {
			var binding = new InputBinding(path, action.name, groups ?? string.Empty, processors ?? string.Empty, interactions ?? string.Empty, string.Empty);
			binding.m_IdString = Guid.NewGuid().ToString();
			action.m_Bindings.Add(binding);
			return action.m_Bindings.Count - 1;
		}

		// Adds a composite ("2DVector", "1DAxis"...) and its named parts, e.g. ("up", "<Keyboard>/w").
		public static int AddCompositeBinding(this InputAction action, string composite, string groups, params (string part, string path)[] parts) {
			var compositeBinding = new InputBinding(composite, action.name, string.Empty, string.Empty, string.Empty, composite);
			compositeBinding.m_IdString = Guid.NewGuid().ToString();
			compositeBinding.isComposite = true;
			action.m_Bindings.Add(compositeBinding);
			int index = action.m_Bindings.Count - 1;
			foreach (var (part, path) in parts) {
				var b = new InputBinding(path, action.name, groups ?? string.Empty, string.Empty, string.Empty, part);
				b.m_IdString = Guid.NewGuid().ToString();
				b.isPartOfComposite = true;
				action.m_Bindings.Add(b);
			}
			return index;
		}
	}
}
