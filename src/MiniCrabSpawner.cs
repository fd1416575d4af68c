/*
 * Keeps fixed-position mini crabs on a set of marker points and replaces them when they die. Start
 * places one crab on each point, plus an optional one reserved for a victory pose, all without
 * jumping. A dead slot crab is replaced 1.2 to 1.7 seconds later by a crab that spawns at the
 * spawner and jumps to the slot's point. The player staying inside the trigger enables firing for
 * every fixed crab, and leaving disables it. Boss end kills the slot crabs, makes the reserved
 * crab celebrate and disables the spawner, which also removes its event listeners.
 */
using UnityEngine;
using System;
using PathologicalGames;

namespace Alvimex
{
	public class MiniCrabSpawner : MonoBehaviour, IObserver<SystemEventData>, IObserver<TargetEventData>
	{
		[SerializeField]
		private Transform miniCrabPrefab;
		[SerializeField]
		private Transform[] miniCrabPoints;
		[SerializeField]
		private Transform winMiniCrabPoint;

		private MiniCrab[] miniCrabs;
		private MiniCrab winMiniCrab;
		private bool isDead;

		private void Start()
		{
			// Slot index matches the miniCrabPoints index, so a dead crab's slot and its respawn
			// point line up.
			miniCrabs = new MiniCrab[miniCrabPoints.Length];
			if (winMiniCrabPoint != null)
				winMiniCrab = SpawnNoJump(winMiniCrabPoint.position);
			for (int i = 0; i < miniCrabPoints.Length; i++)
			{
				var c = SpawnNoJump(miniCrabPoints[i].position);
				miniCrabs[i] = c;
			}
		}


		private MiniCrab SpawnNoJump(Vector3 pos)
		{
			var miniCrab = Pool.Enemy.Spawn(miniCrabPrefab, pos, Quaternion.identity, PlayingManager.Inst.Room.transform).GetComponent<MiniCrab>();
			// Setting both flags makes Init_Enter skip the jump and go straight to Ready.
			miniCrab.IsFixPosition = miniCrab.IsDefaultFixPosition = true;
			miniCrab.Init();
			return miniCrab;
		}


		private void Spawn(int index, Vector3 pos)
		{
			// Drops delayed respawns that arrive after the boss has ended.
			if (isDead) return;
			// Spawns at the spawner's position and sets SpawnJumpPos, so the new crab jumps from
			// here to its slot.
			var miniCrab = Pool.Enemy.Spawn(miniCrabPrefab, transform.position, Quaternion.identity, PlayingManager.Inst.Room.transform).GetComponent<MiniCrab>();
			miniCrab.IsFixPosition = true;
			miniCrab.SpawnJumpPos = pos;
			miniCrab.Init();
			miniCrabs[index] = miniCrab;
		}

		private void OnBossDead()
		{
			isDead = true;
			foreach (var c in miniCrabs)
			{
				if (c != null) c.Kill();
			}
			if (winMiniCrab != null)
			{
				winMiniCrab.Joy();
			}
			gameObject.SetActive(false);
		}

		private void OnTriggerStay(Collider other)
		{
			if (!LayerMasks.IsPlayerLayer(other.gameObject.layer)) return;
			foreach (var c in miniCrabs)
			{
				if (c != null && c.IsFixPosition) c.IsFixShotReady = true;
			}
		}

		private void OnTriggerExit(Collider other)
		{
			if (!LayerMasks.IsPlayerLayer(other.gameObject.layer)) return;
			foreach (var c in miniCrabs)
			{
				if (c != null && c.IsFixPosition) c.IsFixShotReady = false;
			}
		}

		public void OnTrigger(TargetEventData eventData)
		{
			if (isDead) return;
			switch (eventData.eventType) {
				case TargetEventTypes.Dead:
					var targetData = (Enemy)eventData.data;
					// The reserved crab is never respawned; clearing it also keeps a dead crab
					// from being asked to Joy.
					if (targetData == winMiniCrab)
						winMiniCrab = null;
					for (int i = 0; i < miniCrabs.Length; i++)
					{
						if (targetData != miniCrabs[i]) continue;
						var ind = i;
						// The delay is 1.2 plus a random 0 to 0.5, so 1.2 to 1.7 seconds; ind is
						// copied so each callback keeps its own slot.
						this.InvokeDelayTime(1.2f + UnityEngine.Random.Range(0f, 0.5f), () => {
							Spawn(ind, miniCrabPoints[ind].position);
						});
					}
					break;
			}
		}

		public virtual void OnTrigger(SystemEventData eventData)
		{
			switch (eventData.eventType) {
				case SystemEventTypes.GameOver:
					gameObject.SetActive(false);
					break;
				case SystemEventTypes.BossEnd:
					OnBossDead();
					break;
			}
		}


		private void OnEnable()
		{
			KdSubject.AddListener<TargetEventData>(this);
			KdSubject.AddListener<SystemEventData>(this);
		}

		private void OnDisable()
		{
			KdSubject.RemoveListener<TargetEventData>(this);
			KdSubject.RemoveListener<SystemEventData>(this);
		}
	}
}
