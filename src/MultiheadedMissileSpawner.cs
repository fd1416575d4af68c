/*
 * Fires a fan of homing missiles from a pool and paces them to arrive together. OnSpawned launches
 * missileNum missiles spread over angleMax degrees around the direction to the player, and
 * registers itself on each one. Every physics step, the missile farthest from the player flies at
 * missileSpeed. The others slow down in proportion to their distance, but not below minSpeed. When
 * no tracked missile is still active, the spawner returns itself to the pool.
 */
using UnityEngine;

namespace Alvimex
{
	public class MultiheadedMissileSpawner : MonoBehaviour
	{
		[SerializeField]
		private Transform missilePrefab;

		[SerializeField]
		private Transform dirT;

		[SerializeField]
		private int missileNum;

		[SerializeField]
		private int angleMax;

		[SerializeField]
		private float missileSpeed;

		[SerializeField]
		private float minSpeed;

		private HomingMissileInMultiheaded[] homings;

		private PathologicalGames.SpawnPool pool;

		private float[] distances;

		private void Awake()
		{
			homings = new HomingMissileInMultiheaded[missileNum];
			distances = new float[missileNum];
		}
		private void FixedUpdate()
		{
			if (!CheckActive())
			{
				Despawn();
				return;
			}

			// Starts just above zero so the division below never divides by zero.
			float distanceMax = 1E-05f;
			int indexMax = 0;
			for (int i = 0; i < homings.Length; i++)
			{
				if (!(homings[i] == null))
				{
					distances[i] = Vector3.Distance(SingletonMonoBehaviour<PlayingManager>.Inst.Player.center.position, homings[i].transform.position);
					if (distanceMax < distances[i])
					{
						distanceMax = distances[i];
						indexMax = i;
					}
				}
			}
			for (int j = 0; j < homings.Length; j++)
			{
				if (!(homings[j] == null))
				{
					if (j == indexMax)
					{
						homings[j].Homing.SetSpeed(missileSpeed);
						continue;
					}
					// For example, with missileSpeed 10, the farthest missile at 8 and this one at
					// 4, the speed is 5 before clamping to the range minSpeed to missileSpeed.
					float value = missileSpeed * (distances[j] / distanceMax);
					homings[j].Homing.SetSpeed(Mathf.Clamp(value, minSpeed, missileSpeed));
				}
			}
		}

		private bool CheckActive()
		{
			bool result = false;
			for (int i = 0; i < homings.Length; i++)
			{
				// Missing or deactivated missiles are cleared from the array, so the loops in
				// FixedUpdate skip them.
				if (homings[i] == null || !homings[i].gameObject.activeSelf)
				{
					homings[i] = null;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		private void OnSpawned(PathologicalGames.SpawnPool p)
		{
			pool = p;
			Vector3 normalized = (SingletonMonoBehaviour<PlayingManager>.Inst.Player.center.position - base.transform.position).normalized;
			dirT.forward = normalized;
			// For example, angleMax 60 with 4 missiles gives 20 degrees between neighbours.
			float angleStep = (float)angleMax / (missileNum - 1);
			for (int i = 0; i < missileNum; i++)
			{
				// Rotating dirT.right about the forward axis centres the fan on dirT.up. For
				// example, angleMax 60 runs from 60 to 120 degrees. The integer division drops
				// half a degree when angleMax is odd.
				Vector3 direction = Quaternion.AngleAxis((180 - angleMax) / 2 + angleStep * i, dirT.forward) * dirT.right;
				Transform missile = Pool.EnemyAttacks.Spawn(missilePrefab, base.transform.position, Quaternion.LookRotation(direction));
				EnemyProjectile projectile = missile.GetComponent<EnemyProjectile>();
				projectile.bulletSpeed = missileSpeed;
				projectile.Shot();
				homings[i] = missile.GetComponent<HomingMissileInMultiheaded>();
				homings[i].Spawner = this;
			}
		}

		public void OnMeleeKilled()
		{
			foreach (HomingMissileInMultiheaded homing in homings)
			{
				if (!(homing == null))
				{
					// Kills every missile still tracked; cleared slots are skipped.
					homing.GetComponent<HomingMissile>().Kill();
				}
			}
		}

		private void Despawn()
		{
			// pool is the pool that spawned this instance, stored in OnSpawned.
			pool.Despawn(base.transform);
		}
	}
}
