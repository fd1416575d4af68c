/*
 * Calls Enter on the assigned practice canvas as soon as this object wakes, so it can be viewed on
 * its own.
 */
using UnityEngine;

namespace Alvimex.KdDebug
{
	public class PracticeCanvasChecker : MonoBehaviour
	{
		[SerializeField]
		private PracticeCanvas p;

		private void Awake()
		{
			p.Enter();
		}
	}
}
