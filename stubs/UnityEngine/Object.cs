// Stand-in for UnityEngine (engine core): UnityEngine.Object with Unity-style null checks, Instantiate, Destroy and Find*.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FindObjectsInactive { Exclude, Include }
	public enum FindObjectsSortMode { None, InstanceID }

	public class Object
	{
		private static int nextInstanceId;
		private int instanceId = ++nextInstanceId;
		private string objectName = "";
		internal bool isDestroyed;
		internal bool destroyPending;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID() { return instanceId; }

		internal void NewInstanceId() { instanceId = ++nextInstanceId; }

		public override string ToString()
		{
			return isDestroyed ? "null" : name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o is null) return other == null && isDestroyed;
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode() { return instanceId; }

		private static bool IsNullLike(Object o) { return o is null || o.isDestroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNullLike(a), bn = IsNullLike(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNullLike(o); }

		// ---- Instantiate ----
		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, false, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Clone(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, true, position, rotation);
		}

		// ---- Destroy ----
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNullLike(obj)) return;
			FrameDriver.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNullLike(obj)) return;
			FrameDriver.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go is null && target is Component c) go = c.gameObject;
			if (IsNullLike(go)) return;
			// A child object or its component marks its whole hierarchy's root here, unlike Unity,
			// which only accepts root GameObjects or components on root GameObjects.
			go.transform.root.gameObject.ownScene = SceneManagement.SceneManager.DontDestroyScene;
		}

		// ---- Find ----
		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectOfType<T>(false);
		}

		public static T FindObjectOfType<T>(bool includeInactive) where T : Object
		{
			foreach (T t in FrameDriver.FindAll<T>(includeInactive)) return t;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>(false);
		}

		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
		{
			return new List<T>(FrameDriver.FindAll<T>(includeInactive)).ToArray();
		}

		public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
		{
			return FindObjectsByType<T>(FindObjectsInactive.Exclude, sortMode);
		}

		public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
		{
			List<T> list = new List<T>(FrameDriver.FindAll<T>(findObjectsInactive == FindObjectsInactive.Include));
			if (sortMode == FindObjectsSortMode.InstanceID) list.Sort((a, b) => a.GetInstanceID().CompareTo(b.GetInstanceID()));
			return list.ToArray();
		}
	}
}

namespace UnityEngine
{
	// Instantiate's copy: the hierarchy, its components and their field values, with references into the copied
	// hierarchy pointed at the copies. Game scripts keep what the engine would serialize; stand-in types keep all fields.
	internal static class Cloner
	{
		private const System.Reflection.BindingFlags FieldFlags =
			System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
			System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;

		private static readonly System.Reflection.Assembly EngineAssembly = typeof(Object).Assembly;

		public static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			if (srcGo is null && original is Component comp) srcGo = comp.owner;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (srcGo is null)
			{
				Object copy = (Object)CreateInstance(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject so) ScriptableObject.RunCreated(so);
				return copy;
			}
			GameObject root;
			FrameDriver.suppressLifecycle++;
			try
			{
				List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
				root = CloneTree(srcGo, map, pairs);
				foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
				root.name = srcGo.name + "(Clone)";
				if (parent != null) root.transformRef.SetParent(parent, worldPositionStays && !position.HasValue);
				if (position.HasValue) root.transformRef.position = position.Value;
				if (rotation.HasValue) root.transformRef.rotation = rotation.Value;
			}
			finally
			{
				FrameDriver.suppressLifecycle--;
			}
			FrameDriver.FinishBuild(root);
			if (original is GameObject) return root;
			return (Object)map[original];
		}

		private static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = src.transformRef is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
			dst.active = src.active;
			dst.layer = src.layer;
			dst.tag = src.tag;
			dst.transformRef.CopyFrom(src.transformRef);
			map[src] = dst;
			map[src.transformRef] = dst.transformRef;
			pairs.Add(new KeyValuePair<Component, Component>(src.transformRef, dst.transformRef));
			foreach (Component c in src.components.ToArray())
			{
				if (c is Transform || c.isDestroyed) continue;
				Component nc = (Component)CreateInstance(c.GetType());
				dst.AttachComponent(nc);
				if (c is Behaviour b) ((Behaviour)nc).enabledFlag = b.enabledFlag;
				FrameDriver.ComponentAdded(nc);
				map[c] = nc;
				pairs.Add(new KeyValuePair<Component, Component>(c, nc));
			}
			foreach (Transform child in src.transformRef.children.ToArray())
			{
				if (child.owner.isDestroyed) continue;
				GameObject cc = CloneTree(child.owner, map, pairs);
				cc.transformRef.parentRef = dst.transformRef;
				dst.transformRef.children.Add(cc.transformRef);
			}
			return dst;
		}

		private static object CreateInstance(Type t)
		{
			try
			{
				return Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			}
		}

		private static bool IsCoreType(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject);
		}

		private static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && !IsCoreType(t); t = t.BaseType)
			{
				bool engine = t.Assembly == EngineAssembly;
				foreach (System.Reflection.FieldInfo f in t.GetFields(FieldFlags))
				{
					if (f.IsLiteral) continue;
					// Runtime subscriptions (event fields) are not copied.
					if (typeof(Delegate).IsAssignableFrom(f.FieldType) && t.GetEvent(f.Name, FieldFlags) != null) continue;
					if (!engine && !IsSerializedField(f)) continue;
					object v = f.GetValue(src);
					f.SetValue(dst, CopyValue(v, map, engine, 0));
				}
			}
		}

		private static bool IsSerializedField(System.Reflection.FieldInfo f)
		{
			if (f.IsInitOnly || f.IsNotSerialized) return false;
			if (!f.IsPublic && !Attribute.IsDefined(f, typeof(SerializeField))) return false;
			return IsSerializableType(f.FieldType, 0);
		}

		private static bool IsSerializableType(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			// Interface- and object-typed fields are never copied here, even when marked
			// [SerializeReference], which Unity does serialize and so carries into the copy.
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t == typeof(object) || t.IsPointer) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && depth == 0 && IsSerializableType(t.GetElementType(), depth + 1);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return depth == 0 && IsSerializableType(t.GetGenericArguments()[0], depth + 1);
			// Every struct counts as serializable here, unlike Unity, which does not copy fields
			// of custom structs that lack [Serializable].
			if (t.IsValueType) return true;
			if (t.IsAbstract) return false;
			return IsSerializableClass(t);
		}

		// A plain class whose instances the engine would copy by value: [Serializable] ones, and the engine's own
		// UnityEngine.* data classes (UnityEvent, AnimationCurve, ...).
		private static bool IsSerializableClass(Type t)
		{
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			if (t.IsSerializable) return true;
			return t.Assembly == EngineAssembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
		}

		// Persistent-style listeners aimed at an object of the copied hierarchy are re-aimed at its copy.
		private static Delegate Retarget(Delegate d, Dictionary<object, object> map)
		{
			Delegate[] list = d.GetInvocationList();
			if (list.Length > 1)
			{
				Delegate combined = null;
				foreach (Delegate part in list) combined = Delegate.Combine(combined, Retarget(part, map));
				return combined;
			}
			object target;
			if (d.Target is Object o && map.TryGetValue(o, out target))
			{
				try
				{
					return Delegate.CreateDelegate(d.GetType(), target, d.Method);
				}
				catch (ArgumentException)
				{
					return d;
				}
			}
			return d;
		}

		private static object CopyValue(object v, Dictionary<object, object> map, bool engine, int depth)
		{
			if (v == null) return null;
			if (v is Object o)
			{
				object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (v is Delegate d) return Retarget(d, map);
			if (t.IsValueType || v is string || v is Type) return v;
			object done;
			if (map.TryGetValue(v, out done)) return done;
			if (v is Array arr)
			{
				Array na = (Array)arr.Clone();
				map[v] = na;
				Type et = t.GetElementType();
				if (!et.IsValueType && et != typeof(string) && arr.Rank == 1)
				{
					for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, engine, depth + 1), i);
				}
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				System.Collections.IList src = (System.Collections.IList)v;
				System.Collections.IList nl = (System.Collections.IList)Activator.CreateInstance(t, src.Count);
				map[v] = nl;
				foreach (object e in src) nl.Add(CopyValue(e, map, engine, depth + 1));
				return nl;
			}
			if (depth > 8) return v;
			if (v is System.Collections.IDictionary dict)
			{
				if (!engine) return v;
				System.Collections.IDictionary nd;
				try
				{
					nd = (System.Collections.IDictionary)Activator.CreateInstance(t);
				}
				catch (MissingMethodException)
				{
					return v;
				}
				map[v] = nd;
				foreach (System.Collections.DictionaryEntry e in dict) nd[e.Key] = CopyValue(e.Value, map, engine, depth + 1);
				return nd;
			}
			bool deep = engine ? t.Assembly == EngineAssembly || IsSerializableClass(t) : IsSerializableClass(t);
			if (!deep) return v;
			object copy = CreateInstance(t);
			map[v] = copy;
			CopyFields(v, copy, map);
			return copy;
		}
	}
}
