// Stand-in for UnityEngine (engine core): Component and Behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public Transform transform { get { return owner is null ? null : owner.transformRef; } }

		public GameObject gameObject { get { return owner; } }

		public override string name
		{
			get { return owner is null ? base.name : owner.name; }
			set
			{
				if (owner is null) base.name = value;
				else owner.name = value;
			}
		}

		internal void SetNameOnly(string value) { base.name = value; }

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public bool CompareTag(string tag) { return owner.CompareTag(tag); }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }

		public bool TryGetComponent<T>(out T component) { return owner.TryGetComponent(out component); }

		public bool TryGetComponent(Type type, out Component component) { return owner.TryGetComponent(type, out component); }

		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }

		public void GetComponents<T>(List<T> results) { owner.GetComponents(results); }

		public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { owner.GetComponentsInChildren(includeInactive, results); }

		public T GetComponentInParent<T>(bool includeInactive = false) { return owner.GetComponentInParent<T>(includeInactive); }

		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return owner.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }

		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }

		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (owner is null || isDestroyed) return;
				FrameDriver.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return enabledFlag && !isDestroyed && owner != null && owner.activeInHierarchy; }
		}
	}
}
