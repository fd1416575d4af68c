using System;
using System.Linq;
using System.Reflection;
using Alvimex;
using Alvimex.Timeline;
using Cinemachine;
using Spine.Unity;
using Spine.Unity.Examples;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;
using static Host.Scenes;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Game.Tests
{
	/// <summary>
	/// Boss fights, stage clear, timeline cutscenes, MidPoint, arena, control area and the last-boss
	/// road. Prefabs and scenes are not written, so the Stage scene (PlayingManager, VolumeManager,
	/// ScreenEffect) and the prefabs it loads (player, camera, drop spawner, rooms, entrances, bosses)
	/// are built here with the fields a prefab would hold.
	/// </summary>
	public class BossStageTests : GameTest
	{
		// ---- prefab building ----
		static GameData Game => SaveManager.Inst.Game;
		static PlayingManager Stage => PlayingManager.Inst;

		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>A private field's value, for state a test reads but the game keeps to itself.</summary>
		static T Get<T>(object target, string field)
		{
			return (T)target.GetType().GetField(field, All).GetValue(target);
		}

		static T Part<T>(GameObject parent, string name, params Type[] more) where T : Component
		{
			return Node(parent, name, more.Append(typeof(T)).ToArray()).GetComponent<T>();
		}

		/// <summary>
		/// Gives each unset serialized reference declared by the component's class a blank part
		/// of its type (as the prefab wires its parts), an in-place effect, or an empty array.
		/// </summary>
		static T Fill<T>(T c, Type declaring = null) where T : Component
		{
			foreach (var f in (declaring ?? c.GetType()).GetFields(All | BindingFlags.DeclaredOnly))
			{
				var t = f.FieldType;
				if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.GetValue(c) != null) continue;
				if (t == typeof(GameObject)) f.SetValue(c, Node(c.gameObject, f.Name));
				else if (t == typeof(Transform)) f.SetValue(c, Node(c.gameObject, f.Name).transform);
				else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !typeof(TargetBase).IsAssignableFrom(t))
				{
					// The game's own parts stay off until used, so their unwired fields are not read.
					var part = Node(c.gameObject, f.Name, t);
					part.SetActive(t.Namespace != "Alvimex");
					f.SetValue(c, part.GetComponent(t));
				}
				else if (t == typeof(EffectDefine)) f.SetValue(c, new EffectDefine { effect = Node(c.gameObject, f.Name) });
				else if (t.IsArray && typeof(Object).IsAssignableFrom(t.GetElementType())) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
			}
			return c;
		}

		static T Room<T>(string name, float half = 10f) where T : StageRoom
		{
			var room = Resources.CreatePrefab(name, typeof(T)).GetComponent<T>();
			room.entrancePoints = new[] { new Vector3(0, 0, half), new Vector3(half, 0, 0), new Vector3(0, 0, -half), new Vector3(-half, 0, 0) };
			return room;
		}

		static Entrance EntrancePrefab<T>() where T : Entrance
		{
			var p = Resources.CreatePrefab(typeof(T).Name, typeof(Rigidbody), typeof(T));
			var e = p.GetComponent<T>();
			Set(e, "door", Door(p, "Door"));
			if (e is ControlAreaEntrance) Set(e, "entranceCols", new[] { Node(p, "EntranceCol") });
			Set(e, "rigid", p.GetComponent<Rigidbody>());
			var moveCol = Part<EntranceMoveCol>(p, "MoveCol");
			Set(moveCol, "entrance", e);
			Set(e, "moveCol", moveCol);
			Fill(e, typeof(Entrance));
			return e;
		}

		static void RegisterCommonPrefabs()
		{
			var player = Resources.CreatePrefab("Player", typeof(Rigidbody), typeof(CharacterController), typeof(KdCharacter), typeof(TopDownController3D),
				typeof(KdCharacterMovement), typeof(PlayerAim), typeof(PlayerDash), typeof(PlayerGun), typeof(PlayerMelee), typeof(PlayerInteract), typeof(Player));
			var p = player.GetComponent<Player>();
			var model = Node(player, "Model", typeof(MeshRenderer), typeof(SkeletonAnimation), typeof(SpineCharacterEffect));
			var character = player.GetComponent<KdCharacter>();
			character.animParam = Part<AnimParam>(model, "Anim");
			character.animParam.skAnim = p.skAnim = model.GetComponent<SkeletonAnimation>();
			Set(character, "characterModel", model);
			p.mainAttackHitter = Part<AttackHitter>(player, "Hitter", typeof(CapsuleCollider));
			p.mainAttackHitter.col = p.mainAttackHitter.GetComponent<Collider>();
			p.mainAttackHitter.targetBase = p;
			foreach (var c in player.GetComponents<MonoBehaviour>()) Fill(c);
			Asset("Player", player);

			Asset("Camera", CameraPrefab());
			Asset("GUI", Resources.CreatePrefab("GUI"));

			var spawner = Resources.CreatePrefab("DropItemSpawner", typeof(DropItemSpawner));
			var box = Resources.CreatePrefab("TreasureBox", typeof(SkeletonAnimation), typeof(TreasureBox));
			Set(box.GetComponent<TreasureBox>(), "skAnim", box.GetComponent<SkeletonAnimation>());
			Set(box.GetComponent<TreasureBox>(), "col", box.AddComponent<BoxCollider>());
			Set(spawner.GetComponent<DropItemSpawner>(), "treasureBoxPrefab", box.GetComponent<TreasureBox>());
			Asset("DropItemSpawner", spawner);
		}

		/// <summary>The Stage scene's root objects (the camera prefab brings the volume).</summary>
		static void RegisterStageScene()
		{
			SceneManager.RegisterScene("Stage", () =>
			{
				new GameObject("PlayingManager").AddComponent<PlayingManager>();
				var screen = new GameObject("ScreenEffect");
				screen.SetActive(false);
				Set(screen.AddComponent<ScreenEffect>(), "image", Child<Image>(screen, "Image"));
				screen.SetActive(true);
			});
		}

		/// <summary>A dungeon asset whose rooms are plain rooms, with the given entrance.</summary>
		static DungeonScriptableObject Dungeon(int progress, Entrance entrance)
		{
			var d = ScriptableObject.CreateInstance<DungeonScriptableObject>();
			var plain = Room<StageRoom>("Room");
			d.battleRooms = Enumerable.Repeat(plain, Consts.battleRoomMax).ToArray();
			d.gearRoom = d.gunRoom = d.shopRoom = d.eventRoom = d.startRoom = d.preBossRoom = plain;
			d.entrance = entrance;
			d.volumeProfile = ScriptableObject.CreateInstance<VolumeProfile>();
			d.volumeProfile.Add<UnityEngine.Rendering.Universal.Vignette>();
			Asset("DungeonScriptableObject" + progress, d);
			Asset("EnemyScriptableObject" + progress, ScriptableObject.CreateInstance<EnemyScriptableObject>());
			return d;
		}

		/// <summary>An enemy's components and model on the object (no exp or coins of its own).</summary>
		static T EnemyParts<T>(GameObject go) where T : Enemy
		{
			foreach (var t in new[] { typeof(Rigidbody), typeof(CharacterController), typeof(KdCharacter), typeof(TopDownController3D), typeof(KdCharacterMovement) })
				go.AddComponent(t);
			var model = Node(go, "Model", typeof(MeshRenderer), typeof(SkeletonAnimation), typeof(SpineCharacterEffect));
			Set(go.GetComponent<KdCharacter>(), "characterModel", model);
			var enemy = go.AddComponent<T>();
			enemy.skAnim = model.GetComponent<SkeletonAnimation>();
			enemy.floatingTextPos = Node(go, "Text").transform;
			enemy.noExpMoney = true;
			return enemy;
		}

		/// <summary>
		/// A boss: the Boss component with its model and the effect points its death staging looks
		/// up by name (eight small explosions, six white lines).
		/// </summary>
		static T BossPrefab<T>(string name) where T : Boss
		{
			return BossParts<T>(Resources.CreatePrefab(name));
		}

		static T BossParts<T>(GameObject go) where T : Boss
		{
			var boss = EnemyParts<T>(go);
			foreach (var n in new[] { "BossDeadEffectPoint", "BossDestroyLightning", "BossDestroySpeedline", "LastExplosion" }) Node(go, n).SetActive(false);
			var explosions = Node(go, "DeadExplosions");
			for (int i = 0; i < 8; i++) Node(explosions, "E" + i);
			var lines = Node(go, "WhiteLines");
			for (int i = 0; i < 6; i++) Node(lines, "L" + i).SetActive(false);
			return boss;
		}

		static void Clip<TTrack, TClip>(TimelineAsset timeline, double start, double duration, Action<TClip> set = null)
			where TTrack : TrackAsset, new() where TClip : PlayableAsset, IPlayableAsset
		{
			Clip(timeline.CreateTrack<TTrack>(), start, duration, set);
		}

		static void Clip<TClip>(TrackAsset track, double start, double duration, Action<TClip> set) where TClip : PlayableAsset, IPlayableAsset
		{
			var clip = track.CreateClip<TClip>();
			clip.start = start;
			clip.duration = duration;
			set?.Invoke((TClip)clip.asset);
		}

		/// <summary>
		/// The victory timeline prefab as the boss rooms hold it: hit-stop, slow motion, shake, zoom,
		/// screen colour, BGM fade and the explosions, then the signals the SignalReceiver on the
		/// director sends (sub camera, win pose, last explosion, end).
		/// </summary>
		static PlayableDirector BeatTimeline()
		{
			var go = Resources.CreatePrefab("BeatTimeline", typeof(AudioSource), typeof(PlayableDirector), typeof(EnableSubCameraSignal),
				typeof(PlayerAnime), typeof(PlayLastExplosion), typeof(OnBeatTimelineEnd));
			go.GetComponent<EnableSubCameraSignal>().duration = 0.3f;
			var director = go.GetComponent<PlayableDirector>();
			director.playOnAwake = false;
			director.timeUpdateMode = DirectorUpdateMode.UnscaledGameTime;
			var t = ScriptableObject.CreateInstance<TimelineAsset>();
			Clip<HitStopTrack, HitStopPlayableAsset>(t, 0, 0.2);
			Clip<SlowMotionTrack, SlowMotionPlayableAsset>(t, 0.3, 1, c => c.slowMotionScale = 0.2f);
			Clip<ShakeTrack, ShakePlayableAsset>(t, 0, 1, c => { c.shakePower = 2f; c.shakeFrequency = 3f; });
			Clip<ZoomTrack, ZoomPlayableAsset>(t, 0, 1, c => { c.from = 24f; c.to = 30f; });
			Clip<ScreenColorTrack, ScreenColorPlayableAsset>(t, 0, 1, c => c.color = Color.white);
			Clip<CameraMoveTrack, CameraMovePlayableAsset>(t, 0, 1, c => c.toggleSubVcam = true);
			Clip<BGMFadeOutTrack, BGMFadeOutPlayableAsset>(t, 0, 1);
			Clip<SmallExplosionsTrack, SmallExplosionsPlayableAsset>(t, 0, 1.6);
			Clip<WhiteLinesTrack, WhiteLinesPlayableAsset>(t, 1.6, 1.2);
			t.AddSignal(0.1, () => Object.FindObjectOfType<EnableSubCameraSignal>().Enable());
			t.AddSignal(3.0, () => Object.FindObjectOfType<PlayLastExplosion>().Do());
			t.AddSignal(3.2, () => Object.FindObjectOfType<PlayerAnime>().Win());
			t.AddSignal(4.0, () => Object.FindObjectOfType<OnBeatTimelineEnd>().Finish());
			director.playableAsset = t;
			return director;
		}

		/// <summary>The boss room prefab "BossRoom{stageNo}" holding one boss and the timeline.</summary>
		static T BossRoomPrefab<T>(int stageNo, Boss boss, PlayableDirector timeline) where T : BossRoom
		{
			var room = Room<T>("BossRoom" + stageNo);
			Set(room, "bossPrefabs", new[] { boss });
			Set(room, "bossPoints", new[] { Node(room.gameObject, "BossPoint").transform });
			Set(room, "doorReplacedObject", Node(room.gameObject, "DoorReplaced"));
			Set(room, "beatTimelinePrefab", timeline);
			Asset("BossRoom" + stageNo, room.gameObject);
			return room;
		}

		/// <summary>Boots the title with the stage's prefabs registered, then loads the Stage scene.</summary>
		void StartStage(StageTypes type, int progress, int stageNo, Action<StageStatus> setup = null)
		{
			RegisterCommonPrefabs();
			RegisterStageScene();
			Boot();
			SaveManager.Inst.data.games[0] = new GameData();
			SaveManager.Inst.data.games[0].Validate();
			SaveManager.Inst.SetSaveIndex(0);
			Game.stageStatus = new StageStatus { stageProgress = progress };
			setup?.Invoke(StageStatus.Current);
			GameManager.Inst.StageType = type;
			GameManager.Inst.StageNo = stageNo;
			TransitionManager.Inst.LoadLevel("Stage", 0.1f);
			Until(() => PlayingManager.Exist() && Stage.Player != null && !TransitionManager.Inst.IsTransition);
		}


		/// <summary>Walks from the start room into the boss room (map move through the pre-boss room).</summary>
		BossRoom EnterBossRoom()
		{
			var map = Stage.MapData;
			var boss = map.rooms.Cast<RoomData>().First(r => r != null && r.type == RoomType.Boss);
			Stage.Move(boss);
			var room = (BossRoom)Stage.Room;
			Until(() => room.Enemies.Count > 0);
			return room;
		}

		static readonly AudioClip bossBgm = AudioClip.Create("BossBgm", 120);

		/// <summary>A dungeon run at the given progress, walked into the boss room.</summary>
		BossRoom StartBossFight(int progress, int stageNo, Action<StageStatus> setup = null)
		{
			Dungeon(progress, EntrancePrefab<Entrance>());
			var prefab = BossRoomPrefab<BossRoom>(stageNo, BossPrefab<Boss>("Boss" + stageNo), BeatTimeline());
			Set(prefab, "bgm", bossBgm);
			Set(prefab, "strongBgm", bossBgm);
			StartStage(StageTypes.Dungeon, progress, stageNo, setup);
			var room = EnterBossRoom();
			Step(180);
			return room;
		}

		[Fact]
		public void BossFightWinRecordsFlagsExpAndGoesToMidPoint()
		{
			MidPointPrefab();
			var room = StartBossFight(1, 1);
			Assert.True(Game.bossPlayData.IsMeetBoss(1));
			Assert.False(Game.bossPlayData.IsBeatBoss(1));

			room.Enemies[0].Kill();
			Step(300);
			Assert.True(Game.bossPlayData.IsBeatBoss(1));
			Assert.True(StageStatus.Current.beatBosses[1]);
			Assert.Equal(40, Game.StockedExp);

			// The north door leads on: progress +1, saved, and the Stage reloads as the MidPoint.
			Stage.GetComponentsInChildren<Entrance>(true).First(e => e.EnterAction != null).OnTriggerMoveCol();
			Assert.Equal(2, StageStatus.Current.stageProgress);
			Assert.Equal(StageTypes.MidPoint, GameManager.Inst.StageType);
			Until(() => PlayingManager.Exist() && Stage.Type == StageTypes.MidPoint);
			NoErrors();
		}

		[Fact]
		public void BeatTimelinePlaysHitStopSlowMotionShakeZoomColourFadeAndExplosions()
		{
			var room = StartBossFight(1, 1);
			var boss = (Boss)room.Enemies[0];
			var cam = CameraManager.Inst.transform;
			var subVCam = cam.Find("SubVCam");
			var bgm = SoundManager.Inst.GetComponents<AudioSource>().First(s => s.clip == bossBgm);
			Assert.True(bgm.isPlaying);

			boss.Kill();
			Step(6);
			// Hit-stop, shake, zoom on the boss, white screen.
			Assert.Equal(0f, Time.timeScale);
			Assert.True(cam.Find("VCam").GetComponent<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain > 0f);
			Assert.True(subVCam.gameObject.activeSelf);
			Assert.Equal(30f, subVCam.GetComponent<CinemachineFramingTransposer>().m_CameraDistance);
			Assert.Equal(Color.white, ScreenEffect.Inst.GetComponentInChildren<Image>().color);
			Step(24);
			// Slow motion, with the physics step shortened alike.
			Assert.Equal(0.2f, Time.timeScale, 3);
			Assert.Equal(0.004f, Time.fixedDeltaTime, 4);
			Step(90);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(Color.clear, ScreenEffect.Inst.GetComponentInChildren<Image>().color);
			Assert.True(bgm.volume == 0f || !bgm.isPlaying);
			Step(60);
			// The white lines, then the last explosion opens the south door again.
			Assert.True(boss.transform.Find("WhiteLines").GetChild(0).gameObject.activeSelf);
			Step(50);
			Assert.False(boss.transform.Find("WhiteLines").gameObject.activeSelf);
			Assert.Equal("Dead", boss.skAnim.AnimationState.GetCurrent(0).Animation.Name);
			Step(60);
			// The end signal: reward chest, sub camera off.
			Assert.NotNull(room.GetComponentInChildren<TreasureBox>());
			Assert.False(subVCam.gameObject.activeSelf);
			NoErrors();
		}

		static EntranceDoor Door(GameObject parent, string name)
		{
			var door = Node(parent, name, typeof(EntranceDoor)).GetComponent<EntranceDoor>();
			Set(door, "doorSprite", Node(door.gameObject, "Sprite", typeof(SpriteRenderer)).transform);
			// The door stands open (its blocking collider off) until something closes it.
			var col = Node(door.gameObject, "Col");
			col.SetActive(false);
			Set(door, "col", col);
			return door;
		}

		/// <summary>The "MidPoint" prefab: the elevator room with four boss doors and signs.</summary>
		static MidPointRoom MidPointPrefab()
		{
			var go = Resources.CreatePrefab("MidPoint", typeof(MidPointRoom));
			var room = go.GetComponent<MidPointRoom>();
			Set(room, "volumeProfile", ScriptableObject.CreateInstance<VolumeProfile>());
			Set(room, "elavatorDuration", 2f);
			Set(room, "elevatorAudioSourceFadeoutDuration", 0.5f);
			Set(room, "doorOpenDelay", 0.5f);
			Set(room, "bossSigns", Enumerable.Range(0, 4).Select(i => Fill(Part<MidPointBossSign>(go, "Sign" + i))).ToArray());
			foreach (var r in go.GetComponentsInChildren<SpriteRenderer>(true)) r.gameObject.SetActive(false);
			Set(room, "entrances", Enumerable.Range(0, 4).Select(i => Part<MidPointEntrance>(go, "Entrance" + i, typeof(BoxCollider))).ToArray());
			Set(room, "doors", Enumerable.Range(0, 4).Select(i => Door(go, "Door" + i)).ToArray());
			Fill(room);
			Asset("MidPoint", go);
			return room;
		}

		[Fact]
		public void MidPointOpensUnbeatenBossDoorsAndChosenDoorStartsThatStage()
		{
			MidPointPrefab();
			Dungeon(3, EntrancePrefab<Entrance>());
			BossRoomPrefab<BossRoom>(2, BossPrefab<Boss>("Boss2"), BeatTimeline());
			StartStage(StageTypes.MidPoint, 3, 1, s => s.beatBosses[0] = s.beatBosses[1] = s.beatBosses[3] = true);
			var room = (MidPointRoom)Stage.Room;
			Step(240);

			// Bosses 1 and 3 are beaten: their doors (0 and 2) stay shut and their entrances are gone.
			var doors = room.GetComponentsInChildren<EntranceDoor>(true);
			Assert.Equal(new[] { true, false, true, false }, doors.Select(d => d.IsClosed()).ToArray());
			var entrances = room.GetComponentsInChildren<MidPointEntrance>(true);
			Assert.Equal(new[] { false, true, false, true }, entrances.Select(e => e.gameObject.activeSelf).ToArray());
			var signs = room.GetComponentsInChildren<MidPointBossSign>(true);
			Assert.True(signs[1].transform.Find("opened").gameObject.activeSelf);
			Assert.True(signs[0].transform.Find("closed").gameObject.activeSelf);

			// Entrance 1 leads to stage 2.
			entrances[1].SendMessage("OnTriggerEnter", Stage.Player.GetComponent<Collider>());
			Assert.Equal(2, GameManager.Inst.StageNo);
			Until(() => PlayingManager.Exist() && Stage.Type == StageTypes.Dungeon && Stage.Room is StageRoom);
			Assert.Equal(3, StageStatus.Current.stageProgress);
			NoErrors();
		}

		/// <summary>An arena door: the shared entrance plus its monitor, floor arrow and glows.</summary>
		static ArenaEntrance ArenaEntrancePrefab()
		{
			var e = (ArenaEntrance)EntrancePrefab<ArenaEntrance>();
			var go = e.gameObject;
			var display = Node(go, "Display", typeof(RectTransform), typeof(CanvasGroup), typeof(ArenaDisplay)).GetComponent<ArenaDisplay>();
			Set(display, "titleTextMeshPro", Child<LocalizeTextMeshPro>(display.gameObject, "Title"));
			Set(display, "explainTextMeshPro", Child<LocalizeTextMeshPro>(display.gameObject, "Explain"));
			var images = Child(display.gameObject, "Images");
			Set(display, "imageParent", images.GetComponent<RectTransform>());
			Set(display, "images", new[] { Child<Image>(images, "Image0"), Child<Image>(images, "Image1") });
			Set(display, "canvasGroup", display.GetComponent<CanvasGroup>());
			Set(display, "fadeSpeed", 2f);
			Set(e, "arenaDisplay", display);
			Set(e, "monitor", Node(go, "Monitor"));
			Set(e, "floorArrow", Node(go, "Arrow", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
			var glow = Node(go, "Glow", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			glow.sharedMaterial = new Material((Shader)null);
			Set(e, "glow", glow);
			var glows = Node(go, "Glows");
			for (int i = 0; i < 3; i++) Node(glows, "Glow" + i);
			Set(e, "glowParent", glows.transform);
			return e;
		}

		/// <summary>
		/// The arena stage (progress 2) under the challenge: start room, a battle room with its
		/// audience (and, if asked, an enemy the battle waits for), doors with monitors, the boss.
		/// </summary>
		void StartArena(Challenges challenge, bool withEnemy = false)
		{
			var d = Dungeon(2, ArenaEntrancePrefab());
			d.startRoom = Fill(Room<ArenaStartRoom>("ArenaStart"));
			var battle = Room<BattleRoom>("ArenaBattle");
			var enemies = withEnemy ? new[] { EnemyParts<Enemy>(Node(battle.gameObject, "Enemy")) } : new Enemy[0];
			Array.ForEach(enemies, e => e.maxHp = 100);
			Set(battle, "designatedEnemies", enemies);
			var audience = Node(battle.gameObject, "Audience", typeof(SkeletonAnimation), typeof(RobokoSkin), typeof(ArenaAudience));
			Set(audience.GetComponent<RobokoSkin>(), "skAnim", audience.GetComponent<SkeletonAnimation>());
			audience.GetComponent<RobokoSkin>().id = RobokoSkinIds.Debug;
			audience.GetComponent<ArenaAudience>().points = new[] { new Vector3(0, 0, 12) };
			d.battleRooms = new StageRoom[] { battle };
			d.extraAsset = Resources.CreatePrefab("Arena", typeof(ArenaController));
			BossRoomPrefab<BossRoom>(2, BossPrefab<Boss>("Boss2"), BeatTimeline());
			// The monitors colour their explanations with the font set's materials.
			StartStage(StageTypes.Dungeon, 2, 2, _ =>
			{
				Game.challenge = challenge;
				LangManager.Inst.FontSet.bMaterials = Enumerable.Range(0, 5).Select(i => new Material((Shader)null)).ToArray();
			});
		}

		[Theory]
		[InlineData((Challenges)0)]
		[InlineData(Challenges.NoChoco)]
		public void ArenaInitShowsFirstSlotOnDoorsAndDoorsLeadOnToTheBoss(Challenges challenge)
		{
			StartArena(challenge);
			var arena = ArenaController.Inst;
			Assert.IsType<ArenaStartRoom>(Stage.Room);
			var sets = Get<ArenaIds[][]>(arena, "setList");
			Assert.Equal(8, sets.Length);
			Assert.Equal(ArenaIds.Boss, sets[7][0]);

			// The doors north, east and west show the first slot's arenas; the south one no monitor.
			var doors = Stage.GetComponentsInChildren<ArenaEntrance>(true);
			Assert.False(doors[(int)DirCross.S].transform.Find("Monitor").gameObject.activeSelf);
			int[] indexes = { 0, 1, 3 };
			for (int i = 0; i < 3; i++)
				Assert.Equal(sets[0][i] != ArenaIds.None && sets[0][i] != ArenaIds.Boss, doors[indexes[i]].GetComponentInChildren<ArenaDisplay>(true).gameObject.activeSelf);

			// Walking through a door with an arena each step (GunLow's where offered) reaches the boss
			// room after the last slot.
			bool noChoco = challenge == Challenges.NoChoco;
			for (int step = 0; step < sets.Length; step++)
			{
				int i = Array.IndexOf(sets[step], ArenaIds.GunLow);
				if (i < 0) i = Array.FindIndex(sets[step], id => id != ArenaIds.None);
				var before = Stage.Room;
				Step(150);
				// GunLow's monitor shows the gun and the HP chocolate; NoChoco leaves the chocolate off.
				if (sets[step][i] == ArenaIds.GunLow)
					Assert.Equal(noChoco ? 1 : 2, doors[indexes[i]].GetComponentInChildren<ArenaDisplay>().GetComponentsInChildren<Image>().Length);
				doors[indexes[i]].OnTriggerMoveCol();
				Until(() => before != Stage.Room, 60);
				if (Stage.Room is BattleRoom room)
				{
					// A battle arena: the audience cheers, and its reward chest drops when it ends.
					var state = room.GetComponentInChildren<ArenaAudience>().GetComponent<SkeletonAnimation>().AnimationState;
					Assert.NotNull(state.GetCurrent(0));
					Step(60);
					Assert.Equal("Arena/ChangeFace", state.GetCurrent(1).Animation.Name);
					if (sets[step][i] >= ArenaIds.Skill && sets[step][i] <= ArenaIds.Money30)
						Assert.NotNull(room.GetComponentInChildren<TreasureBox>());
					// GunLow's reward is the gun and, without NoChoco, an HP chocolate chest.
					var types = room.GetComponentsInChildren<TreasureBox>().Select(b => Get<TreasureType>(b, "type")).ToList();
					if (sets[step][i] == ArenaIds.GunLow)
						Assert.Equal((true, noChoco ? 0 : 1), (types.Contains(TreasureType.Gun), types.Count(t => t == TreasureType.Hp1)));
				}
			}
			Until(() => Stage.Room is BossRoom boss && boss.Enemies.Count > 0);
			NoErrors();
		}

		[Fact]
		public void ArenaStatAndPenaltyChangesLastForTheirBattleOnly()
		{
			StartArena(0, withEnemy: true);
			// The GUI's damage numbers, which a hit on an enemy shows.
			var text = Resources.CreatePrefab("FloatingText", typeof(RectTransform), typeof(FloatingText));
			Child<TMPro.TextMeshProUGUI>(text, "Text");
			Set(new GameObject("Floating").AddComponent<FloatingObjectSpanwer>(), "damageTextPrefab", text.GetComponent<FloatingText>());
			var player = Stage.Player;
			float speed = player.Movement.GetMaxSpeed();
			Enemy Enter(ArenaIds id) { ArenaController.Inst.Move(id); Step(60); return Stage.Room.GetComponentInChildren<Enemy>(); }
			int Hit(Enemy enemy) { int before = enemy.Hp; enemy.ProcessHit(KnifeHit(enemy, 10)); return before - enemy.Hp; }

			// DamageHalf: the player's hits do half damage in its battle.
			var enemy = Enter(ArenaIds.DamageHalf);
			Assert.Equal(5, Hit(enemy));
			enemy.Kill();
			Step(60);
			// MoveUp: full damage again, and 1.5 times the speed until its battle ends.
			enemy = Enter(ArenaIds.MoveUp);
			Assert.Equal(10, Hit(enemy));
			Assert.Equal(speed * 1.5f, player.Movement.GetMaxSpeed(), 3);
			enemy.Kill();
			Step(60);
			Assert.Equal(speed, player.Movement.GetMaxSpeed(), 3);
			NoErrors();
		}

		/// <summary>The control area's hub (six doors, boss door locked) and its mid-boss room.</summary>
		static void ControlAreaPrefabs(DungeonScriptableObject d)
		{
			var hub = Room<ControlAreaStartRoom>("ControlAreaStart");
			hub.entrancePoints = new[] { new Vector3(0, 0, 10), new Vector3(10, 0, 3), new Vector3(0, 0, -10), new Vector3(-10, 0, 3), new Vector3(10, 0, -3), new Vector3(-10, 0, -3) };
			var go = hub.gameObject;
			foreach (var (f, n) in new[] { ("buttonEmissions", 4), ("toBossEmissions", 4), ("toEntranceEmissions", 6) })
				Set(hub, f, Enumerable.Range(0, n).Select(i => (Renderer)Part<MeshRenderer>(go, f + i)).ToArray());
			Set(hub, "rayLights", Enumerable.Range(0, 4).Select(i => Node(go, "Ray" + i)).ToArray());
			d.startRoom = Fill(hub);

			var room = Room<ControlAreaBattleRoom>("ControlAreaBattle");
			Set(room, "midBossSpawners", Enumerable.Range(0, 4).Select(i =>
			{
				var spawner = Resources.CreatePrefab("MidBossSpawner" + i, typeof(MidBossSpawner));
				Set(spawner.GetComponent<MidBossSpawner>(), "midBoss", EnemyParts<Enemy>(Node(spawner, "MidBoss")));
				Set(spawner.GetComponent<MidBossSpawner>(), "normalEnemies", new Enemy[0]);
				return spawner.GetComponent<MidBossSpawner>();
			}).ToArray());
			Set(room, "designatedEnemies", new Enemy[0]);
			d.battleRooms = new StageRoom[] { Fill(room) };
			d.extraAsset = Resources.CreatePrefab("ControlArea", typeof(ControlAreaController));
		}

		[Fact]
		public void ControlAreaGivesFourShuffledRewardsUnlocksBossDoorAfterAllFourAndLeadsToLastBossRoad()
		{
			var d = Dungeon(4, EntrancePrefab<ControlAreaEntrance>());
			ControlAreaPrefabs(d);
			BossRoomPrefab<BossRoom>(3, BossPrefab<Boss>("Boss3"), BeatTimeline());
			StartStage(StageTypes.Dungeon, 4, 3);
			var area = ControlAreaController.Inst;
			var hub = (ControlAreaStartRoom)Stage.Room;
			var doors = Stage.GetComponentsInChildren<ControlAreaEntrance>(true);
			Assert.Equal(6, doors.Length);
			var rooms = Object.FindObjectsOfType<ControlAreaBattleRoom>(true);
			Assert.Equal(4, rooms.Length);
			var datas = rooms.Select(r => Get<ControlAreaRoomData>(r, "data")).ToArray();
			Assert.Equal(4, datas.Select(x => x.rewardType).Distinct().Count());

			int[] roomDoors = { 1, 3, 4, 5 };
			for (int i = 0; i < 4; i++)
			{
				Step(150);
				Assert.True(doors[0].IsClosed());
				doors[roomDoors[i]].OnTriggerMoveCol();
				var room = (ControlAreaBattleRoom)Stage.Room;
				Assert.True(Game.bossPlayData.meet.HasFlag((BossFlags)(1 << (20 + (int)datas[i].id))));
				Step(150);
				room.FinishBattle();
				Step(60);
				Assert.True(datas[i].isCleared);
				var box = room.GetComponentInChildren<TreasureBox>();
				Assert.NotNull(box);
				Assert.Equal(i + 1, area.GetClearCount());
				// Back to the hub through the door the player came in by.
				doors.First(e => !e.IsClosed() && e.gameObject.activeInHierarchy && e.transform.Find("onObject").gameObject.activeSelf).OnTriggerMoveCol();
				Assert.Same(hub, Stage.Room);
			}
			Step(150);
			Assert.False(doors[0].IsClosed());
			doors[0].OnTriggerMoveCol();
			Until(() => Stage.Room is BossRoom boss && boss.Enemies.Count > 0);

			// Its boss is the last before the last-boss road.
			var bossRoom = (BossRoom)Stage.Room;
			Step(180);
			bossRoom.Enemies[0].Kill();
			Step(300);
			doors.First(e => e.EnterAction != null).OnTriggerMoveCol();
			Assert.Equal(StageTypes.LastBossRoad, GameManager.Inst.StageType);
			Assert.Equal(Consts.maxStage, GameManager.Inst.StageNo);
			Assert.Equal(Consts.maxStage, StageStatus.Current.stageProgress);
			NoErrors();
		}

		/// <summary>The last boss with its guns, aim bones and moves.</summary>
		static LastBoss LastBossPrefab()
		{
			var go = Resources.CreatePrefab("LastBoss");
			var boss = Fill(BossParts<LastBoss>(go));
			foreach (var t in new[] { typeof(LastBossDecision), typeof(LastBossDash), typeof(LastBossMove) }) Fill(go.AddComponent(t));
			foreach (var trigger in go.GetComponentsInChildren<EnemyGunTrigger>(true))
			{
				Fill(trigger).shotPoint = Node(trigger.gameObject, "ShotPoint").transform;
				trigger.gameObject.SetActive(true);
			}
			foreach (var booster in go.GetComponentsInChildren<LastBossBooster>(true)) Fill(booster);
			boss.debugSkipInit = true;
			return boss;
		}

		/// <summary>The "BossRoom5" prefab: the last boss room with its elevator, portal and talk.</summary>
		static LastBossRoom LastBossRoomPrefab()
		{
			var room = BossRoomPrefab<LastBossRoom>(Consts.maxStage, LastBossPrefab(), BeatTimeline());
			Set(room, "elevator", Fill(Part<LastBossElevator>(room.gameObject, "Elevator")));
			Set(room, "portal", Fill(Part<LastBossPortal>(room.gameObject, "Portal")));
			Set(room, "startDelay", 0.5f);
			Set(room, "cameraPoint", Node(room.gameObject, "CameraPoint").transform);
			return Fill(room);
		}

		/// <summary>The road before the last boss, with the shopkeeper's ambush set.</summary>
		static LastBossRoad LastBossRoadPrefab()
		{
			var road = Room<LastBossRoad>("LastBossRoad");
			var go = road.gameObject;
			Set(road, "door", Part<LastBossDoor>(go, "Door", typeof(Rigidbody)));
			Set(road, "togetoge", Fill(Part<TogetogeTrap>(go, "Togetoge", typeof(Rigidbody))));
			Set(road, "bossPrefabs", new Boss[] { BossPrefab<Boss>("ShopChanBoss") });
			Set(road, "bossPoints", new[] { Node(go, "BossPoint").transform });
			Set(road, "doorReplacedObject", Node(go, "DoorReplaced"));
			Set(road, "beatTimelinePrefab", BeatTimeline());
			Set(road, "cameraPoint", Node(go, "CameraPoint").transform);
			return Fill(road);
		}

		[Fact]
		public void LastBossRoadLeadsToLastBossWhoseDefeatEndsInTheFinalCut()
		{
			var d = Dungeon(Consts.maxStage, EntrancePrefab<Entrance>());
			d.startRoom = LastBossRoadPrefab();
			LastBossRoomPrefab();
			StartStage(StageTypes.LastBossRoad, Consts.maxStage, Consts.maxStage);
			var road = (LastBossRoad)Stage.Room;
			Step(150);
			var doors = Stage.GetComponentsInChildren<Entrance>(true);
			Assert.True(doors[2].IsLocked);
			doors[0].OnTriggerMoveCol();
			Until(() => Stage.Room is LastBossRoom);
			var room = (LastBossRoom)Stage.Room;
			Assert.True(Game.bossPlayData.meet.HasFlag(BossFlags.Last));
			var boss = (LastBoss)room.Enemies[0];
			Assert.False(boss.IsInitStart);

			// The intro can be skipped once it has begun; the battle then starts at once.
			Step(40);
			InputState.Set("<Keyboard>/enter", 1f);
			Step(2);
			InputState.Set("<Keyboard>/enter", 0f);
			Until(() => boss.IsInitStart, 120);
			Assert.True(Stage.IsCountPlayTime);
			Step(60);

			Game.difficulty = Difficulty.Hard;
			boss.Kill();
			Until(() => GameManager.Inst.StageType == StageTypes.FinalCut, 600);
			Assert.True(Game.bossPlayData.beat.HasFlag(BossFlags.Last));
			Assert.True(StageStatus.Current.beatBosses[Consts.maxStage]);
			Assert.True(TransitionManager.Inst.IsTransition);
			NoErrors();
		}

		[Fact]
		public void KilledShopkeeperAmbushesOnTheRoadAndHerDefeatTakesTheShopBit()
		{
			var d = Dungeon(Consts.maxStage, EntrancePrefab<Entrance>());
			var road = LastBossRoadPrefab();
			d.startRoom = road;
			var shopchan = Node(road.gameObject, "Shopchan", typeof(SkeletonAnimation), typeof(SkAnimChara)).GetComponent<SkAnimChara>();
			shopchan.skAnim = shopchan.GetComponent<SkeletonAnimation>();
			shopchan.fukidashi = BubblePoint(shopchan.gameObject);
			Set(road, "shopchan", shopchan);
			LastBossRoomPrefab();
			StartStage(StageTypes.LastBossRoad, Consts.maxStage, Consts.maxStage, s => s.isShopChanDead = true);
			road = (LastBossRoad)Stage.Room;
			Until(() => road.Enemies.Count > 0);
			Assert.True(Stage.IsVSShopChanRoom());
			Assert.Equal(BossFlags.Kani2, Game.bossPlayData.meet);
			var doors = Stage.GetComponentsInChildren<Entrance>(true);
			Step(120);
			Assert.True(doors[0].IsClosed());

			road.Enemies[0].Kill();
			Until(() => !doors[0].IsClosed(), 600);
			// Her win records only her bit: no exp, no stage boss beaten; the road goes back to normal.
			Assert.Equal(BossFlags.Kani2, Game.bossPlayData.beat);
			Assert.Equal(0, Game.StockedExp);
			Assert.False(StageStatus.Current.beatBosses[Consts.maxStage]);
			Until(() => road.transform.Find("chief").gameObject.activeSelf);
			NoErrors();
		}

		/// <summary>A speech bubble point with its bubble prefab.</summary>
		static FukidashiPoint BubblePoint(GameObject parent)
		{
			var bubble = Resources.CreatePrefab("Fukidashi", typeof(RectTransform), typeof(CanvasGroup), typeof(Fukidashi));
			Set(bubble.GetComponent<Fukidashi>(), "titleText", Child<TMPro.TextMeshProUGUI>(bubble, "Title"));
			Set(bubble.GetComponent<Fukidashi>(), "bodyText", Child<TMPro.TextMeshProUGUI>(bubble, "Body"));
			var point = Node(parent, "Bubble", typeof(FukidashiPoint)).GetComponent<FukidashiPoint>();
			Set(point, "fukidashiPrefab", bubble.GetComponent<Fukidashi>());
			return point;
		}

		[Fact]
		public void MidPointBonusGeneratorOffersThreeChocosAndOnePickHidesAll()
		{
			var room = MidPointPrefab();
			var generator = Resources.CreatePrefab("BonusGenerator", typeof(SkeletonAnimation), typeof(BonusGenerator)).GetComponent<BonusGenerator>();
			var choco = Fill(Resources.CreatePrefab("BonusChoco", typeof(Rigidbody), typeof(BonusChoco)).GetComponent<BonusChoco>());
			Set(choco, "moveSpeedMulti", 0.1f);
			Set(choco, "getEffect", new EffectDefine { effect = Resources.CreatePrefab("GetEffect") });
			Set(generator, "chocoPrefab", choco);
			Set(generator, "fukidashiPoint", BubblePoint(generator.gameObject));
			Set(room, "bonusGenerator", generator);
			Set(room, "bonusChocoPoint", Node(room.gameObject, "ChocoPoint").transform);
			var playerPoint = Node(room.gameObject, "PlayerPoint");
			playerPoint.transform.position = new Vector3(3, 0, -2);
			Set(room, "bonusChocoPlayerPoint", playerPoint.transform);
			StartStage(StageTypes.MidPoint, 1, 0, s =>
			{
				Game.playerStatus = new PlayerStatus();
				PlayerStatus.Current.Init();
				PlayerStatus.Current.OwnSkills.Add(SkillIds.BonusGenerator);
			});
			Step(2);
			var chocos = Stage.Room.GetComponentsInChildren<BonusChoco>();
			Assert.Equal(3, chocos.Length);
			var pos = Stage.Player.transform.position;
			Assert.Equal((3f, -2f), (pos.x, pos.z));

			// The middle one is move speed.
			chocos[1].Execute();
			Assert.Equal(1.1f, PlayerStatus.Current.moveSpeedMulti, 3);
			Assert.All(chocos, c => Assert.False(c.gameObject.activeSelf));
			NoErrors();
		}

		// ---- rules the jobs rest on ----

		/// <summary>A Stage scene with no stage content: the managers and the player only.</summary>
		void EmptyStage(int progress, int stageNo)
		{
			StartStage(StageTypes.None, progress, stageNo);
		}

		[Fact]
		public void BossFlagsKeepNormalStrongAndMidBossBitsApartAndStrongFollowsProgress()
		{
			EmptyStage(1, 2);
			var data = Game.bossPlayData;
			data.AddBossMeetFlag();
			Assert.Equal(BossFlags.Animal, data.meet);
			Assert.True(data.IsMeetBoss(2));
			Assert.False(data.IsBeatBoss(2));

			// Progress 3 and 4 always bring the strong boss, which takes the next bit.
			StageStatus.Current.stageProgress = 3;
			Assert.True(StageStatus.Current.IsStrongBoss());
			data.AddBossMeetFlag();
			data.AddBossBeatFlag();
			Assert.Equal(BossFlags.Animal | BossFlags.Animal2, data.meet);
			Assert.Equal(BossFlags.Animal2, data.beat);
			Assert.True(data.IsBeatBoss(2));

			// Mid bosses take bit 20 + id and do not count as met stage bosses.
			data.AddMidBossMeetFlag(MidBossId.Jump);
			data.AddMidBossBeatFlag(MidBossId.Summoner);
			Assert.True(data.meet.HasFlag(BossFlags.HighJump));
			Assert.True(data.beat.HasFlag(BossFlags.HighSummoner));
			Assert.Equal(1, data.GetMeetBossCount());

			// The BossStrong challenge makes the middle stages strong, not the first or the last.
			Game.challenge = Challenges.BossStrong;
			foreach (var (progress, strong) in new[] { (0, false), (1, true), (2, true), (Consts.maxStage, false) })
			{
				StageStatus.Current.stageProgress = progress;
				Assert.Equal(strong, StageStatus.Current.IsStrongBoss());
			}
			Game.challenge = 0;
			NoErrors();
		}

		[Fact]
		public void StageProgressDecidesModesAndBossExpAndVirtualBattlesGiveNone()
		{
			EmptyStage(0, 0);
			var status = StageStatus.Current;
			foreach (var (progress, arena, control, last) in new[] { (1, false, false, false), (2, true, false, false), (4, false, true, false), (Consts.maxStage, false, false, true) })
			{
				status.stageProgress = progress;
				Assert.Equal(arena, status.IsArena());
				Assert.Equal(control, status.IsControlArea());
				Assert.Equal(last, status.IsNextLastBoss());
			}

			status.stageProgress = 2;
			status.AddBossExp();
			status.AddMidBossExp();
			Assert.Equal(60 + 25, Game.StockedExp);

			// A virtual boss battle adds no exp, and its strong type makes every boss strong.
			GameManager.Inst.VirtualBossBattleType = VirtualBossBattleType.Strong;
			status.stageProgress = 0;
			Assert.True(status.IsStrongBoss());
			status.AddBossExp();
			status.AddExp();
			Assert.Equal(85, Game.StockedExp);
			GameManager.Inst.VirtualBossBattleType = VirtualBossBattleType.None;
			NoErrors();
		}

		[Fact]
		public void TimelineMixersSumOverlappingColoursAndScaleZoomButTheDefaultDistance()
		{
			var room = StartBossFight(1, 1);
			room.zoomMulti = 1.5f;
			var go = new GameObject("Cutscene");
			var director = go.AddComponent<PlayableDirector>();
			director.timeUpdateMode = DirectorUpdateMode.UnscaledGameTime;
			var t = ScriptableObject.CreateInstance<TimelineAsset>();
			var colours = t.CreateTrack<ScreenColorTrack>();
			Clip(colours, 0, 1, (ScreenColorPlayableAsset c) => c.color = new Color(0.5f, 0, 0, 0.5f));
			Clip(colours, 0, 0.5, (ScreenColorPlayableAsset c) => c.color = new Color(0, 0, 0.5f, 0.25f));
			var zoom = t.CreateTrack<ZoomTrack>();
			Clip(zoom, 0, 0.5, (ZoomPlayableAsset c) => { c.from = 24f; c.to = 30f; });
			Clip(zoom, 0.5, 0.5, (ZoomPlayableAsset c) => { c.from = 30f; c.to = 24f; });
			director.Play(t);
			var sub = CameraManager.Inst.transform.Find("SubVCam").GetComponent<CinemachineFramingTransposer>();
			var image = ScreenEffect.Inst.GetComponentInChildren<Image>();
			Step(10);
			// Overlapping colour clips add up; a zoom distance other than 24 is scaled by the room.
			Assert.Equal(new Color(0.5f, 0, 0.5f, 0.75f), image.color);
			Assert.Equal(45f, sub.m_CameraDistance);
			Step(30);
			Assert.Equal(new Color(0.5f, 0, 0, 0.5f), image.color);
			Assert.Equal(24f, sub.m_CameraDistance);
			Step(60);
			Assert.Equal(Color.clear, image.color);
			NoErrors();
		}

		[Fact]
		public void ArenaSetPutsBossLastShopInSecondHalfAndFollowsChallengesAndPairRules()
		{
			EmptyStage(2, 2);
			var bad = new[] { ArenaIds.KnifeDown, ArenaIds.GunDown };
			for (int seed = 0; seed < 40; seed++)
			{
				Random.InitState(seed);
				var sets = new ArenaSet(7, true).setList;
				Assert.Equal(8, sets.Length);
				Assert.All(sets, set => Assert.NotNull(set));
				Assert.Equal(new[] { ArenaIds.Boss, ArenaIds.None, ArenaIds.None }, sets[7]);
				Assert.True(Array.FindIndex(sets, x => x[0] == ArenaIds.Shop) >= 4);
				Assert.True(Array.FindIndex(sets, x => x[0] == ArenaIds.RandomEvent) >= 1);
				Assert.Contains(sets, x => x[0] == ArenaIds.Skill);
				Assert.Contains(sets, x => x[0] == ArenaIds.Gun);
				Assert.DoesNotContain(sets, x => x.Contains(ArenaIds.DamageHalf) && x.Intersect(bad).Any());
				Assert.All(sets, x => Assert.True(x[1] == ArenaIds.None || x[1] != x[2]));
			}

			// No shop once the shopkeeper is dead; no gun arena when knife only; no chocolate (HP)
			// rewards in the NoChoco challenge; no event without the event robot.
			StageStatus.Current.isShopChanDead = true;
			Game.challenge = Challenges.KnifeOnly | Challenges.NoChoco;
			var hp = new[] { ArenaIds.Hp1, ArenaIds.Hp2, ArenaIds.NoDamageBonusHp, ArenaIds.SpeedBonusHp };
			for (int seed = 0; seed < 40; seed++)
			{
				Random.InitState(seed);
				var sets = new ArenaSet(7, false).setList;
				Assert.DoesNotContain(sets, x => x[0] == ArenaIds.Shop || x[0] == ArenaIds.Gun || x[0] == ArenaIds.RandomEvent);
				Assert.DoesNotContain(sets, x => x.Intersect(hp).Any());
			}
			Game.challenge = 0;
			NoErrors();
		}
	}
}
