/*
 * Runs a boss fight. On first entry it spawns the boss prefabs, starts the intro staging coroutine
 * and the battle music. OnBossDead counts bosses down; when the count hits zero with the player
 * alive, it clears enemies and plays the beat timeline. OnLastExplosion and OnBeatTimelineEnd then
 * restore the south door, drop the reward, record the win and reopen the exits. The north entrance
 * is rewired to ToNextStage, which advances stage progress, saves and walks the player north while
 * the scene reloads. A PlayerDead event stops the staging and beat coroutines.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;

namespace Alvimex {
	public class BossRoom : StageRoom, IObserver<SystemEventData>, IObserver<TargetEventData> {
		[Header("BOSS")]
		[SerializeField] private Boss[] bossPrefabs;
		[SerializeField] private Transform[] bossPoints;
		[SerializeField] protected Transform cameraPoint;
		[SerializeField] protected AudioClip beatJingle;
		[SerializeField] protected AudioClip bgm;
		[SerializeField] protected AudioClip strongBgm;
		[SerializeField] protected float maxZ;
		[SerializeField] protected float afterBattleMaxZ;
		[SerializeField] private bool isRewardPosFixed;
		[SerializeField] private Vector3 fixedRewardPos;
		[SerializeField] private GameObject doorReplacedObject;

		[Header("Timeline")]
		[SerializeField] protected PlayableDirector beatTimelinePrefab;
		[SerializeField] private float treasureDistance = 12f;
		[SerializeField] public BossRoomConfiner confiner;
		[SerializeField] public float zoomMulti = 1f;

		[Header("Debug")]
		[SerializeField] private bool debugSkipCameraMove;

		/// <summary>
		/// SpawnBoss adds the bosses here. Non-Boss entries are removed on their Dead event while
		/// bosses stay, which SpawnReward relies on for Enemies[0].
		/// </summary>
		public List<Enemy> Enemies { get; set; } = new List<Enemy>();
		/// <summary>
		/// Bosses still alive; set by SpawnBoss and decremented by OnBossDead.
		/// </summary>
		protected int bossCount;
		protected float cameraMoveDelay = 0.5f;
		protected float cameraZoomOutDuration = 0.5f;

		private Coroutine beatCoroutine;
		private Coroutine stagingCoroutine;
		protected PlayableDirector beatTimeline;
		protected bool isBattleStarted;
		private readonly float treasureDistanceFront = 4f;
		public Boss TimelineTargetBoss { get; private set; }

		public static readonly float cameraDistance = 28f;

		/// <summary>
		/// A non-zero maxZ replaces the far z limit. After the fight, OnBeatTimelineEnd tweens maxZ
		/// toward afterBattleMaxZ.
		/// </summary>
		public override Vector3 CameraMaxCorner {
			get {
				var result = maxCorner;
				if(maxZ != 0)
					result.z = maxZ;
				return result;
			}
		}

		/// <summary>
		/// In a virtual boss battle the room starts itself: items are granted and the player enters
		/// from the south.
		/// </summary>
		protected virtual void Start() {
			if(beatTimelinePrefab != null)
				beatTimeline = Instantiate(beatTimelinePrefab, transform);
			if (SingletonMonoBehaviour<GameManager>.Inst.IsVirtualBossBattle()) {
				PlayerStatus.Current.GetVirtualBossBattleItems();
				EnterFromEntrance((int)DirCross.S);
			}
		}

		protected virtual void SpawnBoss() {
			// Boss i spawns at bossPoints[i] as a child of the room, so bossPoints needs at least
			// as many entries as bossPrefabs.
			for (int i = 0; i < bossPrefabs.Length; ++i) {
				var b = Instantiate(bossPrefabs[i], bossPoints[i].position, Quaternion.identity, transform);
				Enemies.Add(b);
			}
			bossCount = bossPrefabs.Length;
		}

		protected override void Enter() {
			// Read before base.Enter runs, so the check uses the state from before this entry.
			bool firstEnter = !roomData.isEntered;
			base.Enter();
			CheatEntrance();
			SingletonMonoBehaviour<CameraManager>.Inst.SetCameraDistance(cameraDistance);
			SingletonMonoBehaviour<CameraManager>.Inst.InternalUpdateVirtualCamera();
			SingletonMonoBehaviour<VolumeManager>.Inst.SetProfile(volumeProfile);
			if(firstEnter) {
				SpawnBoss();
				KdSubject.Trigger(new SystemEventData(SystemEventTypes.BattleRoomStart));
				// Auto-aim at the first boss is set only for controller input.
				if(Enemies != null && Enemies.Count > 0 && SingletonMonoBehaviour<InputManager>.Inst.UsingController) {
					player.Aim.SetTarget(Enemies[0]);
				}
				SingletonMonoBehaviour<SoundManager>.Inst.ReserveBGMTime();
				SaveManager.Inst.Game.bossPlayData.AddBossMeetFlag();
				stagingCoroutine = StartCoroutine(BossStaging());
				StartBattle();
			}
		}

		protected virtual void CheatEntrance() {
			// Points the north entrance at ToNextStage instead of its default action.
			entranceAsset.entrances[(int)DirCross.N].RefreshEntrance(entrancePoints[(int)DirCross.N], roomData);
			entranceAsset.entrances[(int)DirCross.N].EnterAction = ToNextStage;
			
		}

		protected override void OnEndPlayerMove() {
			base.OnEndPlayerMove();
			// On re-entry after every boss is dead, the entrances stay open.
			if(!IsBossBattleFinished())
				CloseEntrance();
		}

		protected virtual IEnumerator BossStaging() { 
			var bosses = Enemies.Clone();
			if(!debugSkipCameraMove) {
				yield return new WaitForSeconds(cameraMoveDelay);
				//カメラ寄りする
				float blendTime = SingletonMonoBehaviour<CameraManager>.Inst.GetBlendTime();
				// Blends a sub camera to cameraPoint, or to the first boss when none is set, and
				// waits the blend time. It then swaps the south door for its replacement, holds
				// for the boss's own stay duration and releases the camera.
				SingletonMonoBehaviour<CameraManager>.Inst.EnableSubVCam(cameraPoint != null ? cameraPoint : bosses[0].transform);
				yield return new WaitForSeconds(blendTime);
				var boss0 = bosses[0].GetComponent<Boss>();
				doorReplacedObject.SetActive(true);
				entranceAsset.entrances[(int)DirCross.S].gameObject.SetActive(false);
				yield return new WaitForSeconds(boss0.GetInitCameraStayDuration());
				SingletonMonoBehaviour<CameraManager>.Inst.DisableSubVCam();
			} else {
				// With the debug skip, the battle still starts one frame later.
				yield return null;
			}
			// KillEnemy does nothing until this flag is set.
			isBattleStarted = true;
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.BossStart, bosses));
		}

		protected virtual void StartBattle() {
			SingletonMonoBehaviour<SoundManager>.Inst.PlayBGM(StageStatus.Current.IsStrongBoss() ? strongBgm : bgm, 1f, 1f);
		}

		public virtual void OnBossDead(Boss b) {
			// The ending runs only for the last boss and only if the player is not dead. With two
			// bosses, the first call leaves 1 and returns.
			--bossCount;
			if(bossCount != 0 || player.IsReallyDead())
				return;
			// Stops play-time counting and makes the player invincible for the ending, clears
			// pooled objects and remaining enemies, then starts the beat sequence targeting the
			// last boss killed.
			SingletonMonoBehaviour<PlayingManager>.Inst.IsCountPlayTime = false;
			player.SetForceInvincible(true);
			Pool.DespawnAll();
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.BossEnd));
			KillEnemy();
			TimelineTargetBoss = b;
			TimelineTargetBoss.PlayDestroySpeedline();
			beatCoroutine = StartCoroutine(BeatCoroutine());
		}

		protected virtual IEnumerator BeatCoroutine() {
			SingletonMonoBehaviour<CameraManager>.Inst.ToggleIgnoreTimeScale(true);
			SingletonMonoBehaviour<CameraManager>.Inst.ToggleSubCameraConfiner(true);
			SingletonMonoBehaviour<InputManager>.Inst.DisablePlayerInput();
			// In a virtual battle the timeline is muted and the game returns home after one
			// real-time second. Otherwise the coroutine ends here, and OnBeatTimelineEnd completes
			// the sequence.
			beatTimeline.Play();
			if (SingletonMonoBehaviour<GameManager>.Inst.IsVirtualBossBattle()) {
				beatTimeline.GetComponent<AudioSource>().volume = 0f;
				yield return new WaitForSecondsRealtime(1f);
				SingletonMonoBehaviour<GameManager>.Inst.ToHome(0.5f, false);
			}
		}

		/// <summary>
		/// Uses TimelineTargetBoss, so it must run after OnBossDead. It undoes the door swap made
		/// in BossStaging.
		/// </summary>
		public void OnLastExplosion() {
			TimelineTargetBoss.PlayLastExplosion();
			doorReplacedObject.SetActive(false);
			entranceAsset.entrances[(int)DirCross.S].gameObject.SetActive(true);
		}

		/// <summary>
		/// Reverses what OnBossDead and BeatCoroutine changed: play-time counting, invincibility,
		/// camera time scale, the sub camera and input.
		/// </summary>
		public virtual void OnBeatTimelineEnd() {
			SingletonMonoBehaviour<PlayingManager>.Inst.IsCountPlayTime = true;
			ResetPlayerState();
			SingletonMonoBehaviour<CameraManager>.Inst.ToggleIgnoreTimeScale(false);
			SingletonMonoBehaviour<CameraManager>.Inst.ResetDefaultBlendTime();
			SingletonMonoBehaviour<CameraManager>.Inst.DisableSubVCam();
			SpawnReward();
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.BattleRoomEnd));
			SingletonMonoBehaviour<InputManager>.Inst.EnablePlayerInput();
			RecordWin();
			OpenEntrance();
			if(afterBattleMaxZ != 0) {
				// Tweens maxZ from the max corner z to afterBattleMaxZ over one second, moving
				// CameraMaxCorner with it. The tween is killed when the object is disabled.
				DOVirtual.Float(maxCorner.z, afterBattleMaxZ, 1f, tweenValue => {
						maxZ = tweenValue;
					})
					.SetLink(gameObject, LinkBehaviour.KillOnDisable);
			}
		}

		protected virtual void ResetPlayerState() {
			player.Win(false);
			player.SetForceInvincible(false);
		}

		protected virtual void RecordWin() {
			StageStatus.Current.AddBossExp();
			SaveManager.Inst.Game.bossPlayData.AddBossBeatFlag();
			StageStatus.Current.beatBosses[SingletonMonoBehaviour<GameManager>.Inst.StageNo] = true;
			// Casts the stage number to Achievements and unlocks it only for stages below
			// Consts.maxStage.
			if(SingletonMonoBehaviour<GameManager>.Inst.StageNo < Consts.maxStage)
				SingletonMonoBehaviour<AchievementManager>.Inst.UnlockAchievement((Achievements)SingletonMonoBehaviour<GameManager>.Inst.StageNo);
		}

		protected virtual void SpawnReward() {
			var rewardPos = Vector3.zero;
			if(isRewardPosFixed)
				rewardPos = fixedRewardPos;
			else {
				// Walks z from 4 below the max corner toward the min corner in steps of 2 along x
				// = 0. It takes the first point at least treasureDistance from the first boss, or
				// at least 4 from it when the point has lower z than the boss. Example: boss at
				// (0,0,10), max z 20: z 16 to 8 fail, and z 6, 4 in front, is chosen. If none
				// fits, the origin is used.
				for(float i = maxCorner.z - 4f; i > minCorner.z + 4f; i -= 2f) {
					var pos = new Vector3(0f, 0f, i);
					float distance = Vector3.Distance(Enemies[0].transform.position, pos);
					if(distance >= treasureDistance || (Enemies[0].transform.position.z > i && distance >= treasureDistanceFront)) {
						rewardPos = pos;
						break;
					}
				}
			}
			SingletonMonoBehaviour<DropItemSpawner>.Inst.DropTreasureBox(rewardPos, TreasureType.BossReward);
		}

		public override void Exit(RoomData nextRoom) {
			base.Exit(nextRoom);
			// Clears the ToNextStage hook set in CheatEntrance.
			entranceAsset.entrances[(int)DirCross.N].EnterAction = null;
			SingletonMonoBehaviour<PlayingManager>.Inst.PlayBGM();
			SingletonMonoBehaviour<CameraManager>.Inst.ResetCameraDistance();
			SingletonMonoBehaviour<CameraManager>.Inst.ToggleSubCameraConfiner(false);
		}

		private void ToNextStage(int dir) {
			SingletonMonoBehaviour<PlayingManager>.Inst.IsCountPlayTime = false;
			PlayerStatus.Current.enableNormalEnemyDamageUp = PlayerStatus.Current.enableBossDamageUp = false;
			++StageStatus.Current.stageProgress;
			SaveManager.Inst.Save();
			SingletonMonoBehaviour<InputManager>.Inst.DisablePlayerInput();
			SingletonMonoBehaviour<SoundManager>.Inst.FadeOutBGM(0.1f);
			// Goes to the last-boss road or to a mid point, then reloads after 0.5 seconds.
			if (StageStatus.Current.IsNextLastBoss()) {
				SingletonMonoBehaviour<GameManager>.Inst.ToLastBossRoad();
			} else {
				SingletonMonoBehaviour<GameManager>.Inst.StageType = StageTypes.MidPoint;
			}
			SingletonMonoBehaviour<TransitionManager>.Inst.Reload(0.5f);
			StartCoroutine(MoveForward());
		}

		/// <summary>
		/// Pushes the player north every frame with no exit condition; it runs until the coroutine
		/// is stopped or this object is destroyed.
		/// </summary>
		private IEnumerator MoveForward() {
			player.Movement.ScriptDrivenInput = true;
			while(true) {
				player.Movement.SetMovement(Vector3.up);
				player.Aim.SetDir(Dir8.N);
				yield return null;
			}
		}

		private bool IsBossBattleFinished() {
			return bossCount == 0;
		}

		public override void KillEnemy() {
			if(!isBattleStarted)
				return;
			// Loops over Enemies.Clone() rather than Enemies itself, since OnTrigger may remove
			// entries from Enemies when an enemy dies.
			foreach(var e in Enemies.Clone()) {
				if(!e.IsDead())
					e.Kill();
			}
		}

		/// <summary>
		/// Reused buffer: each excludeDead call overwrites the list returned before, so callers
		/// should not hold it.
		/// </summary>
		private List<Enemy> aliveEnemies = new List<Enemy>();
		/// <summary>
		/// With excludeDead false, the live Enemies list itself is returned.
		/// </summary>
		public override List<Enemy> GetEnemies(bool excludeDead) {
			if(excludeDead) {
				aliveEnemies.Clear();
				for(int i = 0; i < Enemies.Count; ++i) {
					if(!Enemies[i].IsDead()) {
						aliveEnemies.Add(Enemies[i]);
					}
				}
				return aliveEnemies;
			}
			return Enemies;
		}

		protected virtual void OnEnable() {
			KdSubject.AddListener<SystemEventData>(this);
			KdSubject.AddListener<TargetEventData>(this);
		}
		protected virtual void OnDisable() {
			KdSubject.RemoveListener<SystemEventData>(this);
			KdSubject.RemoveListener<TargetEventData>(this);
		}

		public void OnTrigger(SystemEventData eventData) {
			if(eventData.eventType == SystemEventTypes.PlayerDead) {
				// Either coroutine may be null here.
				this.StopCoroutineNullOK(beatCoroutine);
				this.StopCoroutineNullOK(stagingCoroutine);
			}
		}

		public void OnTrigger(TargetEventData eventData) {
			if(eventData.eventType == TargetEventTypes.Dead) {
				var e = (Enemy)eventData.data;
				// Bosses stay in Enemies after death; other enemies are dropped.
				if(e is Boss)
					return;
				Enemies.Remove(e);
			}
		}
	}
}
