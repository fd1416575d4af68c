using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using DG.Tweening;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Alvimex
{
	/// <summary>
	/// Small helpers used all over the game: delayed calls on a MonoBehaviour, per-axis transform
	/// setters, RectTransform sizes, input checks that respect a disabled action, and list
	/// picking with UnityEngine.Random (so Random.InitState makes them repeatable).
	/// </summary>
	public static class MyExtensions
	{
		#region MonoBehaviour
		/// <summary>
		/// Calls action after delay seconds of scaled time. The call is lost if the behaviour is
		/// disabled or destroyed before then.
		/// </summary>
		public static Coroutine InvokeDelayTime(this MonoBehaviour mb, float delay, Action action)
		{
			return mb.StartCoroutine(DelayTime(delay, action));
		}

		/// <summary>
		/// Calls action after the given number of frames.
		/// </summary>
		public static Coroutine InvokeDelayFrame(this MonoBehaviour mb, int frame, Action action)
		{
			return mb.StartCoroutine(DelayFrame(frame, action));
		}

		/// <summary>
		/// Like InvokeDelayTime but in real time, so it also runs while the time scale is 0.
		/// </summary>
		public static Coroutine InvokeDelayRealTime(this MonoBehaviour mb, float delay, Action action)
		{
			return mb.StartCoroutine(DelayRealTime(delay, action));
		}

		/// <summary>
		/// StopCoroutine that accepts a coroutine that was never started.
		/// </summary>
		public static void StopCoroutineNullOK(this MonoBehaviour mb, Coroutine coroutine)
		{
			if (coroutine != null)
			{
				mb.StopCoroutine(coroutine);
			}
		}

		private static IEnumerator DelayTime(float delay, Action action)
		{
			yield return new WaitForSeconds(delay);
			action();
		}

		private static IEnumerator DelayFrame(int frame, Action action)
		{
			for (int i = 0; i < frame; i++)
			{
				yield return null;
			}
			action();
		}

		private static IEnumerator DelayRealTime(float delay, Action action)
		{
			yield return new WaitForSecondsRealtime(delay);
			action();
		}
		#endregion

		#region Transform
		/// <summary>
		/// World position on the ground plane (y = 0).
		/// </summary>
		public static Vector3 GetXZPosition(this Transform t)
		{
			var p = t.position;
			return new Vector3(p.x, 0f, p.z);
		}

		public static void SetPositionX(this Transform t, float x)
		{
			var p = t.position;
			p.x = x;
			t.position = p;
		}

		public static void SetPositionY(this Transform t, float y)
		{
			var p = t.position;
			p.y = y;
			t.position = p;
		}

		public static void SetPositionZ(this Transform t, float z)
		{
			var p = t.position;
			p.z = z;
			t.position = p;
		}

		public static void AddPositionX(this Transform t, float x)
		{
			var p = t.position;
			p.x += x;
			t.position = p;
		}

		public static void AddPositionZ(this Transform t, float z)
		{
			var p = t.position;
			p.z += z;
			t.position = p;
		}

		public static void SetLocalPositionX(this Transform t, float x)
		{
			var p = t.localPosition;
			p.x = x;
			t.localPosition = p;
		}

		public static void SetLocalPositionZ(this Transform t, float z)
		{
			var p = t.localPosition;
			p.z = z;
			t.localPosition = p;
		}

		public static void AddLocalPositionZ(this Transform t, float z)
		{
			var p = t.localPosition;
			p.z += z;
			t.localPosition = p;
		}

		public static void SetEulerAnglesY(this Transform t, float y)
		{
			var e = t.eulerAngles;
			e.y = y;
			t.eulerAngles = e;
		}

		public static void SetEulerAnglesZ(this Transform t, float z)
		{
			var e = t.eulerAngles;
			e.z = z;
			t.eulerAngles = e;
		}

		public static void AddEulerAnglesY(this Transform t, float y)
		{
			var e = t.eulerAngles;
			e.y += y;
			t.eulerAngles = e;
		}

		public static void AddEulerAnglesZ(this Transform t, float z)
		{
			var e = t.eulerAngles;
			e.z += z;
			t.eulerAngles = e;
		}

		public static void SetLocalEulerAnglesY(this Transform t, float y)
		{
			var e = t.localEulerAngles;
			e.y = y;
			t.localEulerAngles = e;
		}

		public static void SetLocalEulerAnglesZ(this Transform t, float z)
		{
			var e = t.localEulerAngles;
			e.z = z;
			t.localEulerAngles = e;
		}

		public static void AddLocalEulerAnglesY(this Transform t, float y)
		{
			var e = t.localEulerAngles;
			e.y += y;
			t.localEulerAngles = e;
		}

		public static void AddLocalEulerAnglesZ(this Transform t, float z)
		{
			var e = t.localEulerAngles;
			e.z += z;
			t.localEulerAngles = e;
		}

		public static void SetLocalScale(this Transform t, float x, float y, float z)
		{
			t.localScale = new Vector3(x, y, z);
		}

		public static void SetLocalScaleX(this Transform t, float x)
		{
			var s = t.localScale;
			s.x = x;
			t.localScale = s;
		}

		public static void SetLocalScaleY(this Transform t, float y)
		{
			var s = t.localScale;
			s.y = y;
			t.localScale = s;
		}

		public static void SetLocalScaleZ(this Transform t, float z)
		{
			var s = t.localScale;
			s.z = z;
			t.localScale = s;
		}

		/// <summary>
		/// Destroys every child (at the end of the frame, like Object.Destroy).
		/// </summary>
		public static void DestroyChildren(this Transform t)
		{
			var children = new List<GameObject>(t.childCount);
			foreach (Transform child in t)
			{
				children.Add(child.gameObject);
			}
			foreach (var child in children)
			{
				UnityEngine.Object.Destroy(child);
			}
		}
		#endregion

		#region RectTransform
		public static float GetWidth(this RectTransform rt)
		{
			return rt.sizeDelta.x;
		}

		public static float GetHeight(this RectTransform rt)
		{
			return rt.sizeDelta.y;
		}

		public static void SetWidth(this RectTransform rt, float width)
		{
			rt.sizeDelta = new Vector2(width, rt.sizeDelta.y);
		}

		public static void SetHeight(this RectTransform rt, float height)
		{
			rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
		}

		public static void SetAnchoredPositionX(this RectTransform rt, float x)
		{
			rt.anchoredPosition = new Vector2(x, rt.anchoredPosition.y);
		}

		public static void SetAnchoredPositionY(this RectTransform rt, float y)
		{
			rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, y);
		}
		#endregion

		#region AudioSource
		/// <summary>
		/// Fades the volume to 0, then stops the source and puts the volume back so the next Play
		/// is heard at the old level.
		/// </summary>
		public static void FadeOut(this AudioSource source, float duration, Action onComplete = null)
		{
			float volume = source.volume;
			source.DOFade(0f, duration).SetLink(source.gameObject).OnComplete(() =>
			{
				source.Stop();
				source.volume = volume;
				onComplete?.Invoke();
			});
		}
		#endregion

		#region InputAction
		public static bool WasPressedThisFrameAndEnabled(this InputAction action)
		{
			return action.enabled && action.WasPressedThisFrame();
		}

		public static bool IsPressedAndEnabled(this InputAction action)
		{
			return action.enabled && action.IsPressed();
		}

		public static bool WasReleasedThisFrameAndEnabled(this InputAction action)
		{
			return action.enabled && action.WasReleasedThisFrame();
		}

		/// <summary>
		/// True when one of the action's bindings, after overrides, is on a gamepad d-pad.
		/// </summary>
		public static bool IsDpadBinding(this InputAction action)
		{
			var bindings = action.bindings;
			for (int i = 0; i < bindings.Count; i++)
			{
				var path = bindings[i].effectivePath;
				if (!string.IsNullOrEmpty(path) && path.IndexOf("dpad", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		#region Selectable
		public static void SetNavigationUp(this Selectable selectable, Selectable up)
		{
			var nav = selectable.navigation;
			nav.mode = Navigation.Mode.Explicit;
			nav.selectOnUp = up;
			selectable.navigation = nav;
		}

		public static void SetNavigationDown(this Selectable selectable, Selectable down)
		{
			var nav = selectable.navigation;
			nav.mode = Navigation.Mode.Explicit;
			nav.selectOnDown = down;
			selectable.navigation = nav;
		}
		#endregion

		#region Collections
		/// <summary>
		/// A random element, or default (null) for an empty list.
		/// </summary>
		public static T PickRandom<T>(this IList<T> list)
		{
			if (list.Count == 0)
			{
				return default;
			}
			return list[UnityEngine.Random.Range(0, list.Count)];
		}

		/// <summary>
		/// Removes a random element and returns it.
		/// </summary>
		public static T PopRandom<T>(this List<T> list)
		{
			int index = UnityEngine.Random.Range(0, list.Count);
			T item = list[index];
			list.RemoveAt(index);
			return item;
		}

		/// <summary>
		/// Removes the first element and returns it.
		/// </summary>
		public static T PopFirst<T>(this List<T> list)
		{
			T item = list[0];
			list.RemoveAt(0);
			return item;
		}

		/// <summary>
		/// Fisher-Yates shuffle in place.
		/// </summary>
		public static void Shuffle<T>(this IList<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T tmp = list[i];
				list[i] = list[j];
				list[j] = tmp;
			}
		}

		/// <summary>
		/// Shallow copy, so the caller can loop over it while the original changes.
		/// </summary>
		public static List<T> Clone<T>(this List<T> list)
		{
			return new List<T>(list);
		}
		#endregion

		#region Object copy
		/// <summary>
		/// Deep copy through the same binary serialization the save file uses, so nothing of the
		/// copy is shared with the original.
		/// </summary>
		public static T DeepCopy<T>(this T src) where T : class
		{
			using (var ms = new MemoryStream())
			{
				var bf = new BinaryFormatter();
				bf.Serialize(ms, src);
				ms.Position = 0;
				return (T)bf.Deserialize(ms);
			}
		}
		#endregion
	}
}
