/*
 * Links arrays of UI selectables with explicit navigation so controller or keyboard moves go
 * through them in array order. SetNavigation wraps from the last item to the first, and
 * SetNavigationNoLoop stops at both ends. SetNavigationByPosition first sorts the array by screen
 * position and then wraps. Only the directions of the chosen axis are written; the other links
 * keep their existing values.
 */
using UnityEngine.UI;

namespace Alvimex {
	public static class LoopNavigation {
		public static void SetNavigation(Selectable[] selects, Navigation.Mode mode = Navigation.Mode.Vertical, bool excludeNotInteract = true) {
			if (excludeNotInteract) {
				// The filtered array can be a new copy, so non-interactable items are left out and
				// keep their old navigation.
				selects = FilterInteractable(selects);
			}
			for (int i = 0; i < selects.Length; i++) {
				// Navigation is a struct, so the copy is changed and then assigned back to the
				// selectable, or the change would be lost.
				var nav = selects[i].navigation;
				nav.mode = Navigation.Mode.Explicit;
				if (mode == Navigation.Mode.Horizontal) {
					nav.selectOnLeft = selects[i == 0 ? selects.Length - 1 : i - 1];
					nav.selectOnRight = selects[(i + 1) % selects.Length];
				} else if (mode == Navigation.Mode.Vertical) {
					// Wraps at both ends. With three items, item 0's up goes to item 2 and item
					// 2's down goes to item 0.
					nav.selectOnUp = selects[i == 0 ? selects.Length - 1 : i - 1];
					nav.selectOnDown = selects[(i + 1) % selects.Length];
				}
				selects[i].navigation = nav;
			}
		}

		public static void SetNavigationNoLoop(Selectable[] selects, Navigation.Mode mode = Navigation.Mode.Vertical, bool excludeNotInteract = true) {
			if (excludeNotInteract) {
				selects = FilterInteractable(selects);
			}
			for (int i = 0; i < selects.Length; i++) {
				var nav = selects[i].navigation;
				nav.mode = Navigation.Mode.Explicit;
				if (mode == Navigation.Mode.Horizontal) {
					// End items get no link on their outer side, so any link they already had
					// there stays.
					if (i != 0) {
						nav.selectOnLeft = selects[i - 1];
					}
					if (i < selects.Length - 1) {
						nav.selectOnRight = selects[i + 1];
					}
				} else if (mode == Navigation.Mode.Vertical) {
					if (i != 0) {
						nav.selectOnUp = selects[i - 1];
					}
					if (i < selects.Length - 1) {
						nav.selectOnDown = selects[i + 1];
					}
				}
				selects[i].navigation = nav;
			}
		}

		public static void SetNavigationByPosition(Selectable[] selects, Navigation.Mode mode = Navigation.Mode.Vertical) {
			int targetAxis = mode == Navigation.Mode.Horizontal ? 0 : 1;
			// Sorts the caller's array in place by descending x or y, so for the vertical axis the
			// highest item comes first. It does not filter out non-interactable items.
			System.Array.Sort(selects, (a, b) => b.transform.position[targetAxis].CompareTo(a.transform.position[targetAxis]));
			for (int i = 0; i < selects.Length; i++) {
				var nav = selects[i].navigation;
				nav.mode = Navigation.Mode.Explicit;
				if (mode == Navigation.Mode.Horizontal) {
					nav.selectOnLeft = selects[i == 0 ? selects.Length - 1 : i - 1];
					nav.selectOnRight = selects[(i + 1) % selects.Length];
				} else if (mode == Navigation.Mode.Vertical) {
					nav.selectOnUp = selects[i == 0 ? selects.Length - 1 : i - 1];
					nav.selectOnDown = selects[(i + 1) % selects.Length];
				}
				selects[i].navigation = nav;
			}
		}

		private static Selectable[] FilterInteractable(Selectable[] selects) {
			int notInteract = 0;
			for (int i = 0; i < selects.Length; i++) {
				if (!selects[i].interactable) {
					notInteract++;
				}
			}
			// When every item is interactable, the same array is returned without a copy.
			if (notInteract == 0) {
				return selects;
			}
			var res = new Selectable[selects.Length - notInteract];
			int index = 0;
			for (int i = 0; i < selects.Length; i++) {
				if (selects[i].interactable) {
					res[index++] = selects[i];
				}
			}
			return res;
		}
	}
}
