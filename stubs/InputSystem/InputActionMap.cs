// Stand-in for UnityEngine.InputSystem (InputActionMap): a named set of actions.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem {
	/// <summary>
	/// Bindings live on each action; this map has no bindings list or bindingMask, unlike Unity's
	/// InputActionMap.
	/// </summary>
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

		public InputActionAsset asset {
			get { return m_Asset; }
		}

		public ReadOnlyArray<InputAction> actions {
			get { return new ReadOnlyArray<InputAction>(m_Actions); }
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
}
