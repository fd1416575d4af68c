// Stand-in for UnityEngine (engine core): Transform hierarchy with local/world TRS maths, and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform parentRef;
		internal List<Transform> children = new List<Transform>();
		private Vector3 localPos = Vector3.zero;
		private Quaternion localRot = Quaternion.identity;
		private Vector3 localScl = Vector3.one;

		internal Transform() { }

		// ---- local ----
		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = Quaternion.Normalize(value); }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRot.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		// ---- world ----
		public Vector3 position
		{
			get { return parentRef == null ? localPos : parentRef.TransformPoint(localPos); }
			set { localPosition = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentRef == null ? localRot : parentRef.rotation * localRot; }
			set { localRotation = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// Multiplies the scales axis by axis and ignores rotation. Unity also folds in the
		/// parents' rotations, so the results differ under a rotated parent with non-uniform scale.
		/// </summary>
		public Vector3 lossyScale
		{
			get { return parentRef == null ? localScl : Vector3.Scale(parentRef.lossyScale, localScl); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		// ---- conversions ----
		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 v = localRot * Vector3.Scale(localScl, position) + localPos;
			return parentRef == null ? v : parentRef.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 v = parentRef == null ? position : parentRef.InverseTransformPoint(position);
			v = Quaternion.Inverse(localRot) * (v - localPos);
			return DivideSafe(v, localScl);
		}

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		private static Vector3 DivideSafe(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x != 0f ? v.x / s.x : 0f, s.y != 0f ? v.y / s.y : 0f, s.z != 0f ? v.z / s.z : 0f);
		}

		// ---- movement ----
		public void Translate(Vector3 translation)
		{
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World) position += translation;
			else position += TransformDirection(translation);
		}

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = localRot * q;
			else rotation = q * rotation;
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self) localRotation = localRot * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude < 1e-12f) return;
			rotation = Quaternion.LookRotation(dir, worldUp);
		}

		// ---- hierarchy ----
		public Transform parent
		{
			get { return parentRef; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentRef != null) t = t.parentRef;
				return t;
			}
		}

		public int childCount { get { return children.Count; } }

		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here. Unity throws a
		/// UnityException saying the child is out of bounds.
		/// </summary>
		public Transform GetChild(int index)
		{
			return children[index];
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentRef || ReferenceEquals(p, this)) return;
			if (p != null && p.IsChildOf(this)) return;
			GameObject go = owner;
			bool wasActive = go.activeInHierarchy;
			bool wasAsset = go.IsAsset;
			Vector3 wPos = position;
			Quaternion wRot = rotation;
			Vector3 wScale = lossyScale;
			SceneManagement.SceneData oldScene = root.owner.ownScene;
			if (parentRef != null) parentRef.children.Remove(this);
			parentRef = p;
			if (p != null) p.children.Add(this);
			else go.ownScene = oldScene;
			if (worldPositionStays)
			{
				position = wPos;
				rotation = wRot;
				localScale = p == null ? wScale : DivideSafe(wScale, p.lossyScale);
			}
			bool isActive = go.activeInHierarchy;
			bool isAsset = go.IsAsset;
			if (isAsset) return;
			if (wasAsset || (!wasActive && isActive))
			{
				if (isActive) FrameDriver.ActivateHierarchy(go);
			}
			else if (wasActive && !isActive)
			{
				FrameDriver.DeactivateHierarchy(go);
			}
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.parentRef)
			{
				if (ReferenceEquals(t, parent)) return true;
			}
			return false;
		}

		public Transform Find(string n)
		{
			Transform cur = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in cur.children)
				{
					if (c.owner.name == part)
					{
						next = c;
						break;
					}
				}
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}

		public int GetSiblingIndex()
		{
			return parentRef == null ? RootSiblingIndex() : parentRef.children.IndexOf(this);
		}

		/// <summary>
		/// Counts the roots of every live object in any scene, DontDestroyOnLoad included. Unity
		/// counts only the roots of this transform's own scene.
		/// </summary>
		private int RootSiblingIndex()
		{
			int i = 0;
			foreach (GameObject go in FrameDriver.LiveGameObjects())
			{
				if (go.transformRef.parentRef != null) continue;
				if (ReferenceEquals(go.transformRef, this)) return i;
				i++;
			}
			return 0;
		}

		public void SetSiblingIndex(int index)
		{
			// A root transform is left where it is here. Unity reorders it among its scene's root
			// objects.
			if (parentRef == null) return;
			List<Transform> list = parentRef.children;
			list.Remove(this);
			if (index < 0) index = 0;
			if (index > list.Count) index = list.Count;
			list.Insert(index, this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		internal void CopyFrom(Transform other)
		{
			localPos = other.localPos;
			localRot = other.localRot;
			localScl = other.localScl;
		}

		// Used when a GameObject's Transform is replaced by a RectTransform.
		internal void TakeOverFrom(Transform old)
		{
			parentRef = old.parentRef;
			if (parentRef != null)
			{
				int i = parentRef.children.IndexOf(old);
				if (i >= 0) parentRef.children[i] = this;
			}
			children = old.children;
			foreach (Transform c in children) c.parentRef = this;
			old.children = new List<Transform>();
			old.parentRef = null;
		}
	}

	public class RectTransform : Transform
	{
		private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
		private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);

		internal RectTransform() { }

		private Vector2 sizeValue = new Vector2(100f, 100f);

		public Vector2 sizeDelta
		{
			get { return sizeValue; }
			set
			{
				if (sizeValue.x == value.x && sizeValue.y == value.y) return;
				sizeValue = value;
				GameObject go = gameObject;
				if (go is null || FrameDriver.suppressLifecycle > 0 || go.IsAsset || !go.activeInHierarchy) return;
				foreach (Component c in go.components.ToArray())
				{
					if (c is MonoBehaviour mb && !mb.isDestroyed) FrameDriver.CallMessage(mb, "OnRectTransformDimensionsChange", null);
				}
			}
		}

		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMin
		{
			get { return anchorMinValue; }
			set { anchorMinValue = value; }
		}

		public Vector2 anchorMax
		{
			get { return anchorMaxValue; }
			set { anchorMaxValue = value; }
		}

		// The anchored position is kept as the local x/y (anchors taken at the parent's pivot).
		public Vector2 anchoredPosition
		{
			get { Vector3 p = localPosition; return new Vector2(p.x, p.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector2 offsetMin
		{
			// Like rect, this ignores the anchors and the parent's size, so it matches Unity only
			// for point anchors.
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set
			{
				Vector2 max = offsetMax;
				SetOffsets(value, max);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, new Vector2(1f, 1f) - pivot); }
			set
			{
				Vector2 min = offsetMin;
				SetOffsets(min, value);
			}
		}

		private void SetOffsets(Vector2 min, Vector2 max)
		{
			Vector2 size = max - min;
			sizeDelta = size;
			anchoredPosition = min + Vector2.Scale(size, pivot);
		}

		/// <summary>
		/// The size comes from sizeDelta alone. Unity adds the parent rect's size times (anchorMax
		/// - anchorMin), so the two agree only when the anchors meet at one point.
		/// </summary>
		public Rect rect
		{
			get
			{
				Vector2 size = sizeDelta;
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
		}
	}
}
