// Stand-in for UnityEngine (engine core): Component and Behaviour.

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

		public T GetComponent<T>() { return owner.GetComponent<T>(); }

		public bool TryGetComponent<T>(out T component) { return owner.TryGetComponent(out component); }

		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }

		public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }

		public T GetComponentInParent<T>(bool includeInactive = false) { return owner.GetComponentInParent<T>(includeInactive); }

		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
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
