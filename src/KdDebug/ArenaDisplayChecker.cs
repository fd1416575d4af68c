/*
 * Shows each arena on the display one after another for inspection. The list is every ArenaIds
 * value except None and Boss, in enum order. The player steps through them with the OK input, and
 * the event finishes after the last one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alvimex.KdDebug
{
	public class ArenaDisplayChecker : PlayerEvent
	{
		[SerializeField]
		private ArenaDisplay display;

		/// <summary>
		/// Set before each Show and cleared by Update when OK is pressed; the coroutine waits on it
		/// to hold each arena on screen.
		/// </summary>
		private bool wait;

		private void Update()
		{
			if (InputManager.Inst.IsOK())
			{
				wait = false;
			}
		}

		protected override void ExecuteImpl()
		{
			var arenas = new List<ArenaIds>();
			foreach (ArenaIds id in System.Enum.GetValues(typeof(ArenaIds)))
			{
				switch (id)
				{
					case ArenaIds.None:
					case ArenaIds.Boss:
						continue;
				}
				arenas.Add(id);
			}

			// A coroutine is used so the event can wait for input between arenas instead of
			// showing them all in one frame.
			StartCoroutine(Talk(arenas.ToArray()));
		}

		private System.Collections.IEnumerator Talk(ArenaIds[] arenas)
		{
			for (int i = 0; i < arenas.Length; i++)
			{
				wait = true;
				display.Show(arenas[i]);
				yield return new WaitWhile(() => wait);
			}

			Finish();
		}
	}
}
