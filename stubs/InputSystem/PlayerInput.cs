// Stand-in for UnityEngine.InputSystem (PlayerInput): holds the actions, the current control scheme and the paired devices.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.UI;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem {
	public class PlayerInput : MonoBehaviour {
		[SerializeField] internal InputActionAsset m_Actions;
		[SerializeField] internal string m_DefaultControlScheme;
		[SerializeField] internal string m_DefaultActionMap;
		[SerializeField] internal InputSystemUIInputModule m_UIInputModule;

		[NonSerialized] private string m_CurrentControlScheme;
		[NonSerialized] private InputActionMap m_CurrentActionMap;
		[NonSerialized] private readonly List<InputDevice> m_PairedDevices = new List<InputDevice>();
		[NonSerialized] private bool m_InputActive;

		public event Action<PlayerInput> onControlsChanged;

		public InputActionAsset actions {
			get { return m_Actions; }
			set {
				if (m_Actions == value) {
					return;
				}
				m_Actions = value;
				m_CurrentActionMap = null;
				if (m_UIInputModule != null) {
					m_UIInputModule.actionsAsset = value;
				}
			}
		}

		public string currentControlScheme {
			get { return m_CurrentControlScheme; }
		}

		public ReadOnlyArray<InputDevice> devices {
			get { return new ReadOnlyArray<InputDevice>(m_PairedDevices.ToArray()); }
		}

		public void ActivateInput() {
			m_InputActive = true;
			if (m_CurrentActionMap == null && m_Actions != null && !string.IsNullOrEmpty(m_DefaultActionMap)) {
				m_CurrentActionMap = m_Actions.FindActionMap(m_DefaultActionMap);
			}
			m_CurrentActionMap?.Enable();
		}

		public void DeactivateInput() {
			m_CurrentActionMap?.Disable();
			m_InputActive = false;
		}

		public void SwitchCurrentControlScheme(string controlScheme, params InputDevice[] devices) {
			bool changed = !string.Equals(m_CurrentControlScheme, controlScheme);
			var newDevices = devices ?? new InputDevice[0];
			if (!changed) {
				changed = newDevices.Length != m_PairedDevices.Count;
				for (int i = 0; !changed && i < newDevices.Length; i++) {
					changed = newDevices[i] != m_PairedDevices[i];
				}
			}
			m_CurrentControlScheme = controlScheme;
			m_PairedDevices.Clear();
			foreach (var d in newDevices) {
				if (d != null) {
					m_PairedDevices.Add(d);
				}
			}
			if (changed) {
				onControlsChanged?.Invoke(this);
			}
		}

		// Like Unity, a player without a default scheme takes the first scheme whose required devices are present.
		private void PairInitialDevices() {
			if (m_Actions == null || m_CurrentControlScheme != null) {
				return;
			}
			foreach (var scheme in m_Actions.controlSchemes) {
				if (!string.IsNullOrEmpty(m_DefaultControlScheme) && !string.Equals(scheme.name, m_DefaultControlScheme, StringComparison.OrdinalIgnoreCase)) {
					continue;
				}
				var paired = new List<InputDevice>();
				bool satisfied = true;
				foreach (var requirement in scheme.deviceRequirements) {
					InputDevice found = null;
					foreach (var device in InputSystem.devices) {
						var results = new List<InputControl>();
						InputControlPath.CollectMatches(requirement.controlPath, device, results);
						if (results.Contains(device) && !paired.Contains(device)) {
							found = device;
							break;
						}
					}
					if (found != null) {
						paired.Add(found);
					} else if (!requirement.isOptional) {
						satisfied = false;
					}
				}
				if (satisfied) {
					m_CurrentControlScheme = scheme.name;
					m_PairedDevices.Clear();
					m_PairedDevices.AddRange(paired);
					return;
				}
			}
		}

		protected virtual void OnEnable() {
			if (m_UIInputModule != null && m_Actions != null) {
				m_UIInputModule.actionsAsset = m_Actions;
			}
			// The Input System's PlayerInput also assigns a player index and an InputUser when
			// enabled; this stub only pairs devices and enables the default action map.
			PairInitialDevices();
			ActivateInput();
		}

		protected virtual void OnDisable() {
			DeactivateInput();
		}
	}

	public class InputActionReference : ScriptableObject {
		[SerializeField] internal InputActionAsset m_Asset;
		[NonSerialized] private InputAction m_Action;

		public InputAction action {
			get { return m_Action; }
		}

		public void Set(InputAction action) {
			m_Action = action;
			m_Asset = action?.actionMap?.asset;
		}

		public static InputActionReference Create(InputAction action) {
			if (action == null) {
				return null;
			}
			var reference = CreateInstance<InputActionReference>();
			reference.Set(action);
			return reference;
		}
	}
}
