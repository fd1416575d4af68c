/*
 * Spawns one DropGun for every GunIds value except None on a grid under this object, to check each
 * gun's look. Items are placed distance apart on x and wrap to the next z row after row items. If
 * row is 0 or below, every item starts a new row, which gives a single column.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Alvimex.KdDebug
{
	public class GunSpineChecker : MonoBehaviour
	{
		[SerializeField]
		private DropGun gunPrefab;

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
			foreach (GunIds id in System.Enum.GetValues(typeof(GunIds)))
			{
				if (id == GunIds.None) continue;

				var gunPs = transform.position;
				gunPs.x += distance * x;
				gunPs.z += distance * y;
				var item = Instantiate(gunPrefab, gunPs, Quaternion.identity, transform);
				item.Init(id);
				// When effects are off, the prefab must contain an ItemEffect child to disable.
				if (!showEffect)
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
