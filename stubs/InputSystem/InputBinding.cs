// Stand-in for UnityEngine.InputSystem (InputBinding): one binding of an action, with its override.
using System;

namespace UnityEngine.InputSystem {
	[Serializable]
	public struct InputBinding : IEquatable<InputBinding> {
		public const char Separator = ';';

		private string m_Name;
		private string m_Id;
		private string m_Path;
		private string m_Interactions;
		private string m_Processors;
		private string m_Groups;
		private string m_Action;
		private bool m_IsComposite;
		private bool m_IsPartOfComposite;
		private string m_OverridePath;
		private string m_OverrideInteractions;
		private string m_OverrideProcessors;

		public InputBinding(string path, string action = null, string groups = null, string processors = null, string interactions = null, string name = null) {
			m_Path = path;
			m_Action = action;
			m_Groups = groups;
			m_Processors = processors;
			m_Interactions = interactions;
			m_Name = name;
			m_Id = null;
			m_IsComposite = false;
			m_IsPartOfComposite = false;
			m_OverridePath = null;
			m_OverrideInteractions = null;
			m_OverrideProcessors = null;
		}

		public string name { get { return m_Name; } set { m_Name = value; } }

		internal string m_IdString { get { return m_Id; } set { m_Id = value; } }

		public string path { get { return m_Path; } set { m_Path = value; } }
		public string overridePath { get { return m_OverridePath; } set { m_OverridePath = value; } }
		public string overrideInteractions { get { return m_OverrideInteractions; } set { m_OverrideInteractions = value; } }
		public string overrideProcessors { get { return m_OverrideProcessors; } set { m_OverrideProcessors = value; } }
		public string groups { get { return m_Groups; } set { m_Groups = value; } }
		public string action { get { return m_Action; } set { m_Action = value; } }
		public bool isComposite { get { return m_IsComposite; } set { m_IsComposite = value; } }
		public bool isPartOfComposite { get { return m_IsPartOfComposite; } set { m_IsPartOfComposite = value; } }

		public string effectivePath {
			get { return m_OverridePath ?? m_Path; }
		}

		public string effectiveInteractions {
			get { return m_OverrideInteractions ?? m_Interactions; }
		}

		public string effectiveProcessors {
			get { return m_OverrideProcessors ?? m_Processors; }
		}

		public bool hasOverrides {
			get { return m_OverridePath != null || m_OverrideInteractions != null || m_OverrideProcessors != null; }
		}

		public void RemoveOverrides() {
			m_OverridePath = null;
			m_OverrideInteractions = null;
			m_OverrideProcessors = null;
		}

		// A mask matches a binding when every field set on the mask agrees (groups: any shared group).
		public bool Matches(InputBinding binding) {
			if (m_Name != null && !string.Equals(m_Name, binding.m_Name, StringComparison.OrdinalIgnoreCase)) {
				return false;
			}
			if (m_Path != null && !string.Equals(m_Path, binding.m_Path, StringComparison.OrdinalIgnoreCase)
				&& !string.Equals(m_Path, binding.effectivePath, StringComparison.OrdinalIgnoreCase)) {
				return false;
			}
			if (m_Action != null && !string.Equals(m_Action, binding.m_Action, StringComparison.OrdinalIgnoreCase)) {
				return false;
			}
			if (!string.IsNullOrEmpty(m_Id) && !string.Equals(m_Id, binding.m_Id, StringComparison.OrdinalIgnoreCase)) {
				return false;
			}
			if (m_Groups != null) {
				if (string.IsNullOrEmpty(binding.m_Groups)) {
					return false;
				}
				bool shared = false;
				foreach (var g in m_Groups.Split(Separator)) {
					foreach (var bg in binding.m_Groups.Split(Separator)) {
						if (string.Equals(g, bg, StringComparison.OrdinalIgnoreCase)) {
							shared = true;
						}
					}
				}
				if (!shared) {
					return false;
				}
			}
			return true;
		}

		public bool Equals(InputBinding other) {
			return string.Equals(effectivePath, other.effectivePath, StringComparison.OrdinalIgnoreCase)
				&& string.Equals(effectiveInteractions, other.effectiveInteractions)
				&& string.Equals(effectiveProcessors, other.effectiveProcessors)
				&& string.Equals(groups, other.groups)
				&& string.Equals(action, other.action)
				&& string.Equals(name, other.name);
		}

		public override bool Equals(object obj) {
			return obj is InputBinding other && Equals(other);
		}

		public override int GetHashCode() {
			return (effectivePath ?? string.Empty).GetHashCode();
		}

		public override string ToString() {
			return (string.IsNullOrEmpty(m_Action) ? string.Empty : m_Action + ":") + effectivePath;
		}
	}
}
