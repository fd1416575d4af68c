/*
 * Waits half a second and then spawns the spawn prefab from the enemy-attack pool at this object's
 * position every interval seconds, for as long as the object lives. Each spawn is parented to this
 * transform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex.KdDebug
{
    public class SpawnTester : MonoBehaviour
    {
		[SerializeField]
		private Transform spawn;
		[SerializeField]
		private float interval;

		private IEnumerator Start()
		{
			yield return new WaitForSeconds(0.5f);
			while (true)
			{
				Pool.EnemyAttacks.Spawn(spawn, transform.position, Quaternion.identity, transform);
				yield return new WaitForSeconds(interval);
			}
		}
    }
}
