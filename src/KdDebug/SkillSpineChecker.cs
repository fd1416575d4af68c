/*
 * Spawns one DropSkill for every SkillIds value except None on a grid under this object, in enum
 * order. Each item is spaced distance apart on x and moves to a new z row after row items. With
 * showEffect off, each item's ItemEffect child is turned off, so the prefab must contain one.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Alvimex.KdDebug
{
	public class SkillSpineChecker : MonoBehaviour
	{
		[SerializeField]
		private DropSkill skillPrefab;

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
			foreach (SkillIds id in System.Enum.GetValues(typeof(SkillIds)))
			{
				if (id == SkillIds.None) continue;

				var skillPs = transform.position;
				skillPs.x += distance * x;
				skillPs.z += distance * y;
				// Items are parented to this transform so the whole grid moves or clears with it.
				var item = Instantiate(skillPrefab, skillPs, Quaternion.identity, transform);
				item.Init(id);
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
