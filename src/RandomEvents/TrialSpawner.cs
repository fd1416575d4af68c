/*
 * Runs the trial battle on enable. It installs its own enemy spawner on the current event room,
 * closes the entrance and signals BattleRoomStart. It then spawns enemyCount enemies in waves of
 * spawnSameNum, every spawnDuration seconds. Once all are spawned and all are dead, it finishes
 * once: it marks the spawner done, tells TrialEvent and signals BattleRoomEnd.
 */
using Alvimex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex.RandomEvents
{
	public class TrialSpawner : MonoBehaviour
	{
		[SerializeField]
		private int enemyCount;

		[SerializeField]
		private GameObject spawnEffect;
		[SerializeField]
		private AudioClip spawnClip;
		[SerializeField]
		private int spawnSameNum;
		[SerializeField]
		private float spawnDuration;

		[SerializeField]
		private TrialEvent trialEvent;
		[SerializeField]
		private EnemyTypes disableEnemyTypes;

		private EnemySpawner spawner;
		private EnemyScriptableObject enemySO;
		private EventRoom room;
		private bool isSpawnEnd;
		private bool isFinished;

		private void Awake()
		{
			room = PlayingManager.Inst.Room as EventRoom;

			// The spawner is shared with the room, so room logic sees the same enemy list this
			// battle uses.
			room.Spawner = spawner
				= new EnemySpawner(PlayingManager.Inst.NavMeshPath, 5, disableTypes: disableEnemyTypes
				);

			// DisabledMaxSpawn is set, which lets every enemyCount spawn go through the room
			// spawner.
			spawner.DisabledMaxSpawn = true;
			enemySO = PlayingManager.Inst.EnemySO;
			room.CloseEntrance();

			KdSubject.Trigger(new SystemEventData(SystemEventTypes.BattleRoomStart));

			GUIManager.Inst.HideOperationText();

			StartCoroutine(Battle());
		}

		private void Update()
		{
			if (isSpawnEnd && spawner.IsAllDead())
			{
				FinishBattle();
			}
		}

		private IEnumerator Battle()
		{
			yield return new WaitForSeconds(1); //スポーンプール初期化待ち

			var count = 0;

			while (true)
			{
				SoundManager.Inst.PlaySEForce(spawnClip);
				for (int i = 0; i < spawnSameNum; i++)
				{
					StartCoroutine(Spawn());
					if (++count == enemyCount)
					{
						isSpawnEnd = true;

						// Checked once right after the final spawn request. If the spawner holds
						// no enemies, the battle finishes here without waiting for Update.
						if (spawner.enemies.Count == 0)
						{
							FinishBattle();
						}
						break;
					}
				}

				if (isSpawnEnd)
					break;
				else
					yield return new WaitForSeconds(spawnDuration);
			}
		}

		private IEnumerator Spawn()
		{
			var enemy = spawner.Spawn(room.transform, room.center, enemySO);
			// A null spawn still counted toward enemyCount in Battle, so that slot simply yields
			// no enemy.
			if (enemy == null)
			{
				yield break;
			}
			// The enemy is kept inactive for one second while the spawn effect plays at its
			// position, then switched on.
			enemy.gameObject.SetActive(false);
			Pool.Effects.Spawn(spawnEffect, enemy.transform.position, Quaternion.identity);
			yield return new WaitForSeconds(1);
			enemy.gameObject.SetActive(true);
		}
		private void FinishBattle()
		{
			// Update keeps calling this every frame after the end condition holds, and Battle may
			// call it too. This guard makes the finish steps run only once.
			if(isFinished) return;
			isFinished = true;
			spawner.OnAllDead();
			trialEvent.OnFinishBattle();
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.BattleRoomEnd));
		}
	}
}
