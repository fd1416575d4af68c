// Stand-in for UnityEngine (engine core): GameObject with components, activation and lookups.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform transformRef;
		internal bool active = true;
		internal bool isAssetRoot;
		internal SceneData ownScene;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, null) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			ownScene = SceneManager.SceneForNewObjects;
			bool rect = false;
			if (components != null)
			{
				foreach (Type t in components) if (t == typeof(RectTransform)) rect = true;
			}
			Transform tr = rect ? new RectTransform() : new Transform();
			AttachComponent(tr);
			transformRef = tr;
			FrameDriver.RegisterGameObject(this);
			if (components != null)
			{
				foreach (Type t in components)
				{
					if (typeof(Transform).IsAssignableFrom(t)) continue;
					AddComponent(t);
				}
			}
		}

		internal void AttachComponent(Component c)
		{
			c.owner = this;
			c.name = name;
			components.Add(c);
		}

		public override string name
		{
			get { return base.name; }
			set
			{
				base.name = value;
				foreach (Component c in components) c.SetNameOnly(value);
			}
		}

		public Transform transform { get { return transformRef; } }

		public GameObject gameObject { get { return this; } }

		/// <summary>
		/// Any integer is stored as the layer in this stub, unlike Unity, which rejects layer
		/// values outside 0 to 31.
		/// </summary>
		public int layer { get; set; }

		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
		/// not defined in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public Scene scene { get { return new Scene(transformRef.root.gameObject.ownScene); } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				if (isDestroyed) return false;
				for (Transform t = transformRef; t != null; t = t.parentRef)
				{
					if (!t.owner.active) return false;
				}
				return true;
			}
		}

		internal bool IsAsset { get { return transformRef.root.gameObject.isAssetRoot; } }

		public void SetActive(bool value)
		{
			if (isDestroyed || active == value) return;
			bool before = activeInHierarchy;
			active = value;
			bool after = activeInHierarchy;
			if (IsAsset) return;
			if (!before && after) FrameDriver.ActivateHierarchy(this);
			else if (before && !after) FrameDriver.DeactivateHierarchy(this);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(transformRef is RectTransform))
				{
					Transform old = transformRef;
					RectTransform rt = new RectTransform();
					rt.CopyFrom(old);
					rt.owner = this;
					rt.name = name;
					components[components.IndexOf(old)] = rt;
					transformRef = rt;
					rt.TakeOverFrom(old);
					old.isDestroyed = true;
					return rt;
				}
				return transformRef;
			}
			foreach (RequireComponent req in (RequireComponent[])Attribute.GetCustomAttributes(componentType, typeof(RequireComponent), true))
			{
				foreach (Type rt in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (rt != null && rt != componentType && GetComponent(rt) == null) AddComponent(rt);
				}
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			AttachComponent(c);
			FrameDriver.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t && !c.isDestroyed) return t;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.isDestroyed) return c;
			return null;
		}

		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components) if (c is T t && !c.isDestroyed) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			if (!includeInactive && !activeInHierarchy) return default(T);
			T own = GetComponent<T>();
			if (own != null) return own;
			foreach (Transform child in transformRef.children)
			{
				T found = child.owner.GetComponentInChildren<T>(includeInactive);
				if (found != null) return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			CollectInChildren(list, includeInactive);
			return list.ToArray();
		}

		internal void CollectInChildren<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components) if (c is T t && !c.isDestroyed) list.Add(t);
			foreach (Transform child in transformRef.children) child.owner.CollectInChildren(list, includeInactive);
		}

		public T GetComponentInParent<T>(bool includeInactive = false)
		{
			for (Transform t = transformRef; t != null; t = t.parentRef)
			{
				if (!includeInactive && !t.owner.activeInHierarchy) continue;
				T found = t.owner.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			// Messages go to every live MonoBehaviour here even when the GameObject is inactive,
			// unlike Unity, which sends no messages to inactive objects.
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.isDestroyed)
				{
					if (FrameDriver.CallMessage(mb, methodName, value)) received = true;
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
