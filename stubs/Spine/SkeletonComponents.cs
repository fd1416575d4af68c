// Stand-in for spine-unity (namespaces Spine.Unity and Spine.Unity.Examples): SkeletonRenderSeparator and its parts renderers, EventDataReferenceAsset, SkeletonUtilityBone, SkeletonGhost.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonPartsRenderer : MonoBehaviour
	{
		public MeshRenderer MeshRenderer
		{
			get
			{
				var r = GetComponent<MeshRenderer>();
				if (r == null) r = gameObject.AddComponent<MeshRenderer>();
				return r;
			}
		}
	}

	public class SkeletonRenderSeparator : MonoBehaviour
	{
		public SkeletonRenderer skeletonRenderer;
		public List<SkeletonPartsRenderer> partsRenderers = new List<SkeletonPartsRenderer>();

		// Splits the renderer at its separator slots: one parts renderer per part, each on a child
		// object (at least two, since a separator always splits in two or more).
		public static SkeletonRenderSeparator AddToSkeletonRenderer(SkeletonRenderer skeletonRenderer, int sortingLayerID = 0, int extraPartsRenderers = 0, int sortingOrderIncrement = 5, int baseSortingOrder = 0, bool addMinimumPartsRenderers = true)
		{
			if (skeletonRenderer == null) return null;
			var separator = skeletonRenderer.gameObject.AddComponent<SkeletonRenderSeparator>();
			separator.skeletonRenderer = skeletonRenderer;

			int count = extraPartsRenderers;
			if (addMinimumPartsRenderers) count += Math.Max(skeletonRenderer.separatorSlots.Count + 1, 2);
			for (int i = 0; i < count; i++)
			{
				var go = new GameObject("Part" + i);
				go.layer = skeletonRenderer.gameObject.layer;
				go.transform.SetParent(skeletonRenderer.transform, false);
				var part = go.AddComponent<SkeletonPartsRenderer>();
				var mr = part.MeshRenderer;
				// sortingLayerID is ignored here, while spine-unity sets it on each part's
				// MeshRenderer.
				mr.sortingOrder = baseSortingOrder + i * sortingOrderIncrement;
				separator.partsRenderers.Add(part);
			}
			return separator;
		}
	}

	public class EventDataReferenceAsset : ScriptableObject
	{
		[SerializeField] protected SkeletonDataAsset skeletonDataAsset;
		[SerializeField] protected string eventName;
		[NonSerialized] private EventData eventData;

		public EventData EventData
		{
			get
			{
				if (eventData == null)
				{
					string n = eventName ?? name ?? "";
					eventData = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(true).FindEvent(n) : new EventData(n);
				}
				return eventData;
			}
		}
	}

	public class SkeletonUtilityBone : MonoBehaviour
	{
		public float overrideAlpha = 1f;
	}
}

namespace Spine.Unity.Examples
{
	public class SkeletonGhost : MonoBehaviour
	{
		public bool ghostingEnabled = true;
	}
}
