using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// Scene singleton base. Inst is the registered instance, or the first one found in the
	/// scene when Awake has not run yet. A later duplicate destroys itself in Awake, so an object
	/// kept with DontDestroyOnLoad stays the one instance when its scene is loaded again.
	/// </summary>
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T inst;

		public static T Inst
		{
			get
			{
				if (inst == null)
				{
					inst = FindObjectOfType<T>();
					if (inst == null)
					{
						Debug.LogError(typeof(T).Name + " is not found in the scene.");
					}
				}
				return inst;
			}
		}

		/// <summary>
		/// True when an instance is registered or present in the scene. Unlike Inst it logs
		/// nothing, so callers use it to check for optional managers.
		/// </summary>
		public static bool Exist()
		{
			if (inst == null)
			{
				inst = FindObjectOfType<T>();
			}
			return inst != null;
		}

		protected virtual void Awake()
		{
			if (inst == null)
			{
				inst = this as T;
			}
			else if (inst != this)
			{
				// 既にインスタンスがあれば、後から来たものは破棄する
				Destroy(gameObject);
			}
		}
	}
}
