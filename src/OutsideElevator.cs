/*
 * On Start, moves itself under the current room's transform and sets its world position to pos.
 */
using UnityEngine;

namespace Alvimex
{
	public class OutsideElevator : MonoBehaviour
	{
		public Vector3 pos;

		// Use this for initialization
		private void Start()
		{
			this.transform.parent = SingletonMonoBehaviour<PlayingManager>.Inst.Room.transform;
			this.transform.position = pos;
		}

	}
}
