using System;
using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// Marks Vector3 fields (and objects placed on the floor) that are edited on the X/Z plane
	/// only; an editor drawer reads it, the game itself does not.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class VectorXZAttribute : PropertyAttribute
	{
	}
}
