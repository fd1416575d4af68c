/*
 * A mid-boss battle room. Init instantiates the chosen mid-boss spawner, wires it to the device
 * and spawns obstacles before the base room init. Entering lights the floor emission on the side
 * entered from. Finishing records the mid-boss beat, turns the floor emissions green, marks the
 * room data cleared and raises MidBossEnd, while MakeReward picks a treasure box by the data's
 * reward type. A virtual boss battle starts the room itself and returns home after the fight
 * instead.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex {
	public class ControlAreaBattleRoom : BattleRoom {
		[SerializeField] private MidBossSpawnDevice device;
		[SerializeField] private MidBossSpawner[] midBossSpawners;
		[SerializeField] private AudioClip bgm;
		[SerializeField] private SpriteRenderer[] floorEmissions;
		[SerializeField] private GameObject leftEmission;
		[SerializeField] private GameObject rightEmission;
		[SerializeField] private Material greenMaterial;

		private ControlAreaRoomData data;

		private void Start() {
			if (SingletonMonoBehaviour<GameManager>.Inst.IsVirtualBossBattle()) {
				SingletonMonoBehaviour<SoundManager>.Inst.PlayBGM(bgm, 1f, 1f);
				PlayerStatus.Current.GetVirtualBossBattleItems();
				// Even stage numbers enter from the west, odd ones from the east. With stage 3 the
				// player comes from E and the right emission lights.
				EnterFromEntrance(SingletonMonoBehaviour<GameManager>.Inst.StageNo % 2 == 0 ? (int)DirCross.W : (int)DirCross.E);
			}
		}

		public void Init(int index, RoomData roomData, EntranceAsset entranceAsset, ControlAreaRoomData data) {
			this.data = data;
			var spawner = Instantiate(midBossSpawners[index], transform);
			spawner.Init(this, device);
			SpawnObstacles();
			base.Init(roomData, entranceAsset);
		}

		public override void EnterFromEntrance(int fromDir) {
			base.EnterFromEntrance(fromDir);
			if(fromDir == (int)DirCross.E)
				rightEmission.SetActive(true);
			else
				leftEmission.SetActive(true);
		}

		protected override void StartBattle() {
			base.StartBattle();
			if (!SingletonMonoBehaviour<GameManager>.Inst.IsVirtualBossBattle()) {
				SaveManager.Inst.Game.bossPlayData.AddMidBossMeetFlag( data.id );
			}
		}

		/// <summary>
		/// Enemies come from the mid-boss spawner instead of the base spawn.
		/// </summary>
		protected override void SpawnEnemy() {}

		public override void FinishBattle() {
			if (SingletonMonoBehaviour<GameManager>.Inst.IsVirtualBossBattle()) {
				// Returns home half a second later, skipping records, rewards and emissions.
				this.InvokeDelayTime(0.5f, () => {
					SingletonMonoBehaviour<GameManager>.Inst.ToHome(0.5f, false);
				});
				return;
			}
			base.FinishBattle();
			SaveManager.Inst.Game.bossPlayData.AddMidBossBeatFlag(data.id);
			foreach(var floorEmission in floorEmissions) {
				floorEmission.material = greenMaterial;
			}
			data.isCleared = true;
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.MidBossEnd));
		}

		protected override void OnAllDead(Enemy lastEnemy) {
			base.OnAllDead(lastEnemy);
			StageStatus.Current.AddMidBossExp();
			// Drops money, with argument 5, where the last enemy died.
			SingletonMonoBehaviour<DropItemSpawner>.Inst.DropMoney(lastEnemy.transform.position, 5);
		}

		protected override void MakeReward() {
			if(data.rewardType == ControlAreaRewardTypes.Skill)
				SingletonMonoBehaviour<DropItemSpawner>.Inst.DropTreasureBox(center, TreasureType.Skill);
			else if(data.rewardType == ControlAreaRewardTypes.Gun) {
				// The knife-only challenge turns a gun reward into an HP box.
				if(Challenge.IsKnifeOnly())
					SingletonMonoBehaviour<DropItemSpawner>.Inst.DropTreasureBox(center, TreasureType.Hp1);
				else
					SingletonMonoBehaviour<DropItemSpawner>.Inst.DropTreasureBox(center, TreasureType.Gun);
			}
			else if(data.rewardType == ControlAreaRewardTypes.Hp)
				SingletonMonoBehaviour<DropItemSpawner>.Inst.DropTreasureBox(center, TreasureType.Hp1);
			else if(data.rewardType == ControlAreaRewardTypes.Money)
				SingletonMonoBehaviour<DropItemSpawner>.Inst.DropTreasureBox(center, TreasureType.Money).SetMoney(30);
		}
	}
}
