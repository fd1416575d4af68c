/*
 * Event room variant that keeps min/max corners shown and sets none.
 */
using UnityEngine;

namespace Alvimex {
	public class ArenaEventRoom : EventRoom{
		public override bool IsHideMinMaxCorner() => false;
		protected override void SetMinMaxCorner() { }

	}
}
