/*
 * Aims homing at a point 0.2 units below the target's center.
 */
using UnityEngine;

namespace Alvimex
{
	public class LastBossDashHoming : DesignatedHoming
	{
		protected override Vector3 GetTargetPos()
		{
			return target.center.position - new Vector3(0f, 0.2f, 0f);
		}
	}
}
