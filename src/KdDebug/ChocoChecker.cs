/*
 * Lays out one DropHp item for each of the values 1, 2, 3 and 5 on a grid under this object, so
 * they can be compared side by side. Items are spaced by distance on x and wrap to a new z row
 * every row items. With row 2 they land at grid cells (0,0), (1,0), (0,1) and (1,1).
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Alvimex.KdDebug
{
	public class ChocoChecker : MonoBehaviour
	{
		[SerializeField]
		private DropHp hpPrefab;

		[SerializeField]
		private float distance;
		[SerializeField]
		private int row;
		[SerializeField]
		private bool showEffect;

		private void Awake()
		{
			var x = 0;
			var y = 0;
			foreach(var gun in new int[] { 1, 2, 3, 5 })
			{
				var gunPs = transform.position;
				gunPs.x += distance * x;
				gunPs.z += distance * y;
				var item = Instantiate(hpPrefab, gunPs, Quaternion.identity, transform);
				item.SetHp(gun);
				// Hiding the ItemEffect child needs the prefab to have one; GetComponentInChildren
				// returning null here would throw.
				if(!showEffect)
				{
					item.GetComponentInChildren<ItemEffect>().gameObject.SetActive(false);
				}

				x++;
				if (x >= row)
				{
					x = 0;
					y++;
				}
			}
		}
	}
}
