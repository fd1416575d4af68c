using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// Orders raycast hits nearest first, for Array.Sort over the filled part of a NonAlloc buffer.
	/// </summary>
	public class RaycastHitDistanceComparer : IComparer<RaycastHit>
	{
		public static readonly RaycastHitDistanceComparer Inst = new RaycastHitDistanceComparer();

		public int Compare(RaycastHit x, RaycastHit y)
		{
			return x.distance.CompareTo(y.distance);
		}
	}
}
