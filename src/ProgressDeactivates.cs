/*
 * On Awake, deactivates the objects listed for the current stage progress: p1, p2 and p3 for
 * progress 1 to 3, and p4 for any other value, including 0. A null list or a null entry is
 * skipped.
 */
using UnityEngine;

namespace Alvimex
{
	public class ProgressDeactivates : MonoBehaviour
	{
		[SerializeField]
		private GameObject[] p1;
		[SerializeField]
		private GameObject[] p2;
		[SerializeField]
		private GameObject[] p3;
		[SerializeField]
		private GameObject[] p4;

		private void Awake()
		{
			int i = StageStatus.Current.stageProgress;
			GameObject[] objs;
			switch (i)
			{
				case 3:
					objs = p3;
					break;
				case 2:
					objs = p2;
					break;
				case 1:
					objs = p1;
					break;
				default:
					objs = p4;
					break;
			}

			if (objs == null) { return; }
			for (int j = 0; j < objs.Length; j++)
			{
				if (objs[j] != null)
				{
					objs[j].SetActive(false);
				}
			}
		}
	}
}
