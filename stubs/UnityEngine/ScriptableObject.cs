// Stand-in for UnityEngine (engine core): ScriptableObject.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			RunCreated(so);
			return so;
		}

		internal static void RunCreated(ScriptableObject so)
		{
			FrameDriver.Hooks h = FrameDriver.Hooks.For(so.GetType());
			FrameDriver.CallHook(so, h.Awake);
			FrameDriver.CallHook(so, h.OnEnable);
		}
	}
}
