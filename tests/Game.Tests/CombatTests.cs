/*
 * Integration tests that drive a whole play session through real input and frame steps to check
 * guns, ammo, movement, melee, parry, damage and enemy spawning and death. The static builders
 * assemble the player, GUI, drop spawner, room and enemy objects field by field, and StartPlay
 * registers them as assets before booting. Every test calls StartPlay first and only then builds
 * rooms or enemies, because Room and the spawner read PlayingManager.Inst. Assertions compare HP,
 * ammo, state-machine states and pooled objects after a set number of frames. Each test ends with
 * NoErrors, except EnemyDamageRules and OwnedGunAmmoAndUpgradeRules, which end on their own
 * assertions.
 */
using System;
using System.Linq;
using System.Reflection;
using Alvimex;
using Cinemachine;
using PathologicalGames;
using Spine.Unity;
using Spine.Unity.Examples;
using UnityEngine;
using UnityEngine.InputSystem.LowLevel;
using Xunit;
using static Host.Scenes;

namespace Game.Tests
{
	/// <summary>
	/// Jobs 20-23: gun switching and ammo, the player's actions, damage, enemies. The Player,
	/// Camera, GUI and DropItemSpawner prefabs and the content tables are not written, so the
	/// helpers below build them as the prefabs would hold them and hand them to the engine.
	/// </summary>
	public class CombatTests : GameTest
	{
		// ---- setup ----

		static SingleGunTrigger HandgunTrigger()
		{
			// The trigger carries the bullet prefab it fires. The bullet is tagged as a gun
			// source, so hits from it count toward the player's gun damage total.
			var trigger = Resources.CreatePrefab("HandgunTrigger", typeof(SingleGunTrigger));
			var bullet = Resources.CreatePrefab("HandgunBullet", typeof(Rigidbody), typeof(PlayerGunBullet));
			Filled(bullet.GetComponent<PlayerGunBullet>()).damageSourceFlag = DamageSourceFlags.Gun;
			// StartPlay assigns the trigger built here to the handgun's table entry, so every
			// handgun shot in these tests goes through this bullet.
			Set(trigger.GetComponent<SingleGunTrigger>(), "gunBulletPrefab", bullet.transform);
			return trigger.GetComponent<SingleGunTrigger>();
		}

		/// <summary>
		/// Builds the player hierarchy: root, Model, Hitter, and an AimDirection &gt; AimArm &gt;
		/// Gun &gt; GunPoint chain. It then cross-links the components that look each other up: the
		/// skeleton, the hitter and its owner, and the melee area prefab.
		/// </summary>
		static GameObject PlayerPrefab()
		{
			var root = Resources.CreatePrefab("Player");
			// Model holds the Spine skeleton that AnimParam, EyeBlink, the character effect and
			// Player share. These are all wired to the same SkeletonAnimation below.
			var model = Node(root, "Model", typeof(SkeletonAnimation), typeof(AnimParam), typeof(EyeBlink), typeof(SpineCharacterEffect), typeof(PlayerBaseAnim));
			var skAnim = model.GetComponent<SkeletonAnimation>();
			model.GetComponent<AnimParam>().skAnim = skAnim;
			Set(model.GetComponent<EyeBlink>(), "skAnim", skAnim);
			Filled(model.GetComponent<PlayerBaseAnim>());
			// The two event assets are fresh, empty instances, so these fields are not left null.
			Set(model.GetComponent<PlayerBaseAnim>(), "gameOverRecoverylandEvent", ScriptableObject.CreateInstance<EventDataReferenceAsset>());
			Set(model.GetComponent<PlayerBaseAnim>(), "dropAndStartEvent", ScriptableObject.CreateInstance<EventDataReferenceAsset>());
			var hitter = Node(root, "Hitter", typeof(SphereCollider), typeof(AttackHitter)).GetComponent<AttackHitter>();
			hitter.col = hitter.GetComponent<SphereCollider>();
			var aim = Node(root, "AimDirection");
			var arm = Node(aim, "AimArm");
			var gun = Node(arm, "Gun");
			var gunPoint = Node(gun, "GunPoint");

			// All gameplay components sit on the root, so each GetComponent call on root below
			// reaches them.
			foreach (var t in new[] { typeof(CharacterController), typeof(Rigidbody), typeof(TopDownController3D), typeof(KdCharacter),
				typeof(KdCharacterMovement), typeof(PlayerDash), typeof(PlayerAim), typeof(PlayerGun), typeof(PlayerMelee),
				typeof(PlayerInteract), typeof(PlayerRibbon), typeof(SkeletonGhost), typeof(Player) })
				root.AddComponent(t);
			var player = Filled(root.GetComponent<Player>());
			player.skAnim = skAnim;
			// One transform serves as the anchor for floating text, the camera target and
			// operation text.
			player.floatingTextPos = player.cameraTarget = player.operationTextPos = root.transform;
			player.mainAttackHitter = hitter;
			// The hitter and its owner point at each other, so hits on the collider reach Player.
			hitter.targetBase = player;
			player.maxHp = 3;
			var emotion = Node(root, "Emotion", typeof(SkeletonAnimation), typeof(Emotion));
			Set(emotion.GetComponent<Emotion>(), "skAnimation", emotion.GetComponent<SkeletonAnimation>());
			Set(player, "emotion", emotion.GetComponent<Emotion>());
			Set(root.GetComponent<KdCharacter>(), "characterModel", model);
			root.GetComponent<KdCharacter>().animParam = model.GetComponent<AnimParam>();
			Set(root.GetComponent<PlayerRibbon>(), "characterEffect", model.GetComponent<SpineCharacterEffect>());
			Filled(root.GetComponent<PlayerDash>());
			Set(root.GetComponent<PlayerDash>(), "ghost", root.GetComponent<SkeletonGhost>());
			Set(root.GetComponent<PlayerAim>(), "aimDirection", aim.transform);
			Set(root.GetComponent<PlayerAim>(), "aimArm", arm.transform);
			Set(root.GetComponent<PlayerAim>(), "gun", gun.transform);
			root.GetComponent<PlayerGun>().gunPoint = gunPoint.transform;
			Set(root.GetComponent<PlayerGun>(), "gunModel", gun);

			// The knife swing prefab has three sphere colliders. Its timings are colliders on for
			// 0.15 s, then a 0.05 s wait, which is why the melee test expects the swing to end
			// within 30 frames.
			var area = Resources.CreatePrefab("MeleeArea", typeof(Rigidbody), typeof(PlayerMeleeArea));
			var meleeArea = Filled(area.GetComponent<PlayerMeleeArea>());
			var cols = new GameObject[3];
			for (int i = 0; i < cols.Length; i++) cols[i] = Node(area, "Col" + i, typeof(SphereCollider));
			Set(meleeArea, "cols", cols);
			Set(meleeArea, "colOnDuration", 0.15f);
			Set(meleeArea, "lastWait", new Waiter { time = 0.05f });
			Set(meleeArea, "dashSlashEffects", new ParticleSystem[3]);
			Set(root.GetComponent<PlayerMelee>(), "meleeAreaPrefab", meleeArea);
			return root;
		}

		static GameObject GuiPrefab()
		{
			// The GUI root spawns floating text and holds the gun selector that the Tab menu
			// opens. One FloatingText prefab serves as both the damage text and the notice text.
			var root = Resources.CreatePrefab("GUI", typeof(RectTransform), typeof(Canvas), typeof(FloatingObjectSpanwer));
			var text = Resources.CreatePrefab("FloatingText", typeof(RectTransform), typeof(FloatingText));
			Child<TMPro.TextMeshProUGUI>(text, "Text");
			Set(root.GetComponent<FloatingObjectSpanwer>(), "damageTextPrefab", text.GetComponent<FloatingText>());
			Set(root.GetComponent<FloatingObjectSpanwer>(), "noticeTextPrefab", text.GetComponent<FloatingText>());

			var cell = Resources.CreatePrefab("GunUI", typeof(RectTransform), typeof(CanvasGroup), typeof(GunUI));
			var gunUI = cell.GetComponent<GunUI>();
			gunUI.skGraphic = Child<SkeletonGraphic>(cell, "Skeleton");
			Set(gunUI, "gunNameText", Child<LocalizeTextMeshPro>(cell, "Name"));
			Set(gunUI, "numSprites", new Sprite[10]);
			// Three ammo digit cells, each with its own Image child for the digit sprite.
			var nums = new GunAmmoNum[3];
			for (int i = 0; i < 3; i++)
			{
				nums[i] = Child<GunAmmoNum>(cell, "Ammo" + i);
				Set(nums[i], "numImage", Child<UnityEngine.UI.Image>(nums[i].gameObject, "Image"));
			}
			Set(gunUI, "gunAmmoNum", nums);
			Set(gunUI, "upgraded", Child(cell, "Upgraded"));
			Set(gunUI, "squareLine", Child<UISquareInline>(cell, "Line"));

			// The selector's Canvas is what GunChangeMenuEquipsTheSelectedGun checks to see
			// whether the menu closed.
			var selector = Child(root, "GunSelector");
			selector.AddComponent<Canvas>();
			selector.AddComponent<CanvasGroup>();
			var gunSelector = selector.AddComponent<GunSelector>();
			Set(gunSelector, "gunUIPrefab", gunUI);
			Set(gunSelector, "content", Child(selector, "Content").transform);
			// A 0.2 s open and close animation. The menu test steps 20 frames after each Tab so
			// the animation can finish.
			Set(gunSelector, "animDuration", 0.2f);
			Set(gunSelector, "minVerNum", 99);
			Set(gunSelector, "explain", Child<LocalizeTextMeshPro>(selector, "Explain"));
			Set(gunSelector, "explainFrame", Child<UnityEngine.UI.Image>(selector, "Frame"));
			Set(gunSelector, "explainFrameSprites", new Sprite[5]);
			return root;
		}

		/// <summary>
		/// The money prefab is what an enemy's death drops. The spawn test counts DropMoney objects
		/// after a kill.
		/// </summary>
		static GameObject DropItemSpawnerPrefab()
		{
			var money = Resources.CreatePrefab("Money", typeof(Rigidbody), typeof(SphereCollider), typeof(SpriteRenderer), typeof(DropMoney));
			Filled(money.GetComponent<DropMoney>());
			Set(money.GetComponent<DropMoney>(), "platformCol", money.GetComponent<SphereCollider>());
			Set(money.GetComponent<DropMoney>(), "spriteRenderer", money.GetComponent<SpriteRenderer>());
			money.GetComponent<SpriteRenderer>().sharedMaterial = new Material((Shader)null);
			var root = Resources.CreatePrefab("DropItemSpawner", typeof(DropItemSpawner));
			Set(root.GetComponent<DropItemSpawner>(), "moneyPrefab", money.transform);
			return root;
		}

		/// <summary>
		/// A fresh run in slot 0 and a Stage scene with no stage content: PlayingManager makes the
		/// player, camera, GUI and drop spawner from their assets, as a stage load does.
		/// </summary>
		protected Player StartPlay(Action<PlayerStatus> status = null)
		{
			// Resets save slot 0 to a new validated game and selects it, so each run starts from a
			// fresh save.
			SaveManager.Inst.data.games[0] = new GameData();
			SaveManager.Inst.data.games[0].Validate();
			SaveManager.Inst.SetSaveIndex(0);
			// Assets are registered before Boot, so loading finds them under these keys. RunUntil
			// then waits for every asset to report loaded.
			Asset("Player", PlayerPrefab());
			Asset("Camera", CameraPrefab());
			Asset("GUI", GuiPrefab());
			Asset("DropItemSpawner", DropItemSpawnerPrefab());
			Boot();
			RunUntil(AssetManager.IsAllLoaded);
			// Table values are written after loading, so they change the loaded entries. Handgun:
			// 10 ammo, 10 damage and a 0.5 s cooldown. The damage, ammo and cool-time tests are
			// built on these numbers.
			var handgun = GunLoader.GetGun(GunIds.Handgun);
			(handgun.ammo, handgun.damage, handgun.cooldown, handgun.gunTrigger, handgun.speed) = (10, 10, 0.5f, HandgunTrigger(), 10);
			GunLoader.GetGun(GunIds.SpeedShotgun).ammo = 4;
			GunLoader.GetGun(GunIds.RocketLauncher).ammo = 3;
			(SkillLoader.GetSkillSetting(SkillIds.Revive).fVal1, SkillLoader.GetSkillSetting(SkillIds.Revive).fVal2) = (2, 1);
			SkillLoader.GetSkillSetting(SkillIds.NormalEnemyDamageUp).fVal1 = 50;
			GameManager.Inst.StageType = StageTypes.None;
			// The status is reset and initialised before the caller's hook runs, so the hook's
			// changes (extra guns, instant HP) are not overwritten by Init.
			SaveManager.Inst.Game.playerStatus = new PlayerStatus();
			PlayerStatus.Current.Init();
			status?.Invoke(PlayerStatus.Current);
			// PlayingManager is created last, so it spawns the player from the assets and status
			// set up above. Two more frames give the new objects time to start.
			new GameObject("PlayingManager").AddComponent<PlayingManager>();
			RunUntil(() => PlayingManager.Inst.Player != null);
			Step(2);
			return PlayingManager.Inst.Player;
		}

		/// <summary>The room the enemies stand in: a stage room 20 x 20 around the origin.</summary>
		static StageRoom Room()
		{
			// The object is inactive when StageRoom is added, and entrancePoints is set before it
			// is activated. In Unity, Awake and OnEnable of a component on an inactive object wait
			// until activation, so they already see the four entrance points at (0,0,±10) and
			// (±10,0,0).
			var go = new GameObject("Room");
			go.SetActive(false);
			var room = go.AddComponent<StageRoom>();
			Set(room, "entrancePoints", new[] { new Vector3(0, 0, 10), new Vector3(10, 0, 0), new Vector3(0, 0, -10), new Vector3(-10, 0, 0) });
			go.SetActive(true);
			// PlayingManager.Inst.Room is what the spawn calls and the game-over check in
			// PlayerHpRulesAndReviveOnce read.
			PlayingManager.Inst.Room = room;
			return room;
		}

		/// <summary>
		/// Builds an enemy of type T on one root with a Model skeleton and a Hitter collider linked
		/// back to the enemy. A Boss returns before the speed multipliers, blown-object prefab and
		/// hand point are set, so those fields stay unset on bosses.
		/// </summary>
		static T EnemyPrefab<T>(string name) where T : Enemy
		{
			var root = Resources.CreatePrefab(name, typeof(CharacterController), typeof(Rigidbody), typeof(TopDownController3D), typeof(KdCharacter),
				typeof(KdCharacterMovement), typeof(KdCharacterPathfinder3D), typeof(Sensor), typeof(RobokoSkin));
			var model = Node(root, "Model", typeof(SkeletonAnimation), typeof(SpineCharacterEffect));
			var hitter = Node(root, "Hitter", typeof(SphereCollider), typeof(AttackHitter)).GetComponent<AttackHitter>();
			hitter.col = hitter.GetComponent<SphereCollider>();
			var enemy = root.AddComponent<T>();
			enemy.skAnim = model.GetComponent<SkeletonAnimation>();
			enemy.floatingTextPos = root.transform;
			enemy.mainAttackHitter = hitter;
			hitter.targetBase = enemy;
			Set(root.GetComponent<KdCharacter>(), "characterModel", model);
			Set(root.GetComponent<RobokoSkin>(), "skAnim", enemy.skAnim);
			if (enemy is Boss) return enemy;
			// Three speed multipliers of 1 leave movement speed unchanged.
			Set(enemy, "speedMultis", new[] { 1f, 1f, 1f });
			var blown = Resources.CreatePrefab("Blown", typeof(SpriteRenderer), typeof(Rigidbody), typeof(BlownObject));
			Set(blown.GetComponent<BlownObject>(), "sr", blown.GetComponent<SpriteRenderer>());
			Set(blown.GetComponent<BlownObject>(), "rb", blown.GetComponent<Rigidbody>());
			Set(enemy, "blowObjectPrefab", blown.GetComponent<BlownObject>());
			Set(enemy, "handPoint", root.transform);
			return enemy;
		}

		/// <summary>
		/// Counts only TargetEventTypes.Dead notifications and ignores other event types. The spawn
		/// test registers it just around the killing hit.
		/// </summary>
		class Listener : Alvimex.IObserver<TargetEventData>
		{
			public int dead;
			public void OnTrigger(TargetEventData e) { if (e.eventType == TargetEventTypes.Dead) dead++; }
		}

		// ---- jobs ----

		[Fact]
		public void GunChangeMenuEquipsTheSelectedGun()
		{
			// The hook gives the player the rocket launcher as well as the handgun and equips the
			// handgun, so the menu has two guns to move between.
			var player = StartPlay(st => { st.GainGun(GunIds.RocketLauncher); st.ChangeGun(GunIds.Handgun); });
			// The first Tab opens the selector. Up arrow moves the selection, and the second Tab
			// closes the menu and equips the selected gun.
			Press("<Keyboard>/tab");
			Step(20);
			Press("<Keyboard>/upArrow");
			Press("<Keyboard>/tab");
			Step(20);

			Assert.Equal(GunIds.RocketLauncher, PlayerStatus.Current.EquipedGunId);
			// A disabled canvas on the selector shows the menu has closed.
			Assert.False(UnityEngine.Object.FindObjectOfType<GunSelector>().GetComponent<Canvas>().enabled);
			NoErrors();
		}

		[Fact]
		public void PlayerMovesDashesShootsAndSwingsTheKnife()
		{
			var player = StartPlay();
			// Holding D for 30 frames walks the player along +x. More than 1 unit proves movement
			// happened.
			InputState.Set("<Keyboard>/d", 1f);
			Step(30);
			float walked = player.transform.position.x;
			Assert.True(walked > 1f, "walked to " + walked);

			// Space held for one frame starts a dash. The player is expected to be invincible
			// while dashing.
			InputState.Set("<Keyboard>/space", 1f);
			Step();
			InputState.Set("<Keyboard>/space", 0f);
			Assert.True(player.Dash.IsDashing() && player.IsInvincible());
			InputState.Set("<Keyboard>/d", 0f);
			Step(20);
			Assert.False(player.Dash.IsDashing() || player.IsInvincible());
			// Both dash and invincibility are expected to be over within 20 frames, with at least
			// 2 more units covered than the walk.
			Assert.True(player.transform.position.x > walked + 2f, "dashed to " + player.transform.position.x);

			// One click spends one round (10 → 9) and puts exactly one bullet under the
			// player-attack pool.
			Press("<Mouse>/leftButton");
			Assert.Equal(9, PlayerStatus.Current.EquipedGun.ammo);
			Assert.Single(Pool.PlayerAttacks.GetComponentsInChildren<PlayerGunBullet>());

			InputState.Set("<Mouse>/rightButton", 1f);
			Step();
			InputState.Set("<Mouse>/rightButton", 0f);
			// The recorded errors are passed as the failure message, so they show up if the melee
			// never starts.
			Assert.True(player.Melee.IsMeleeing(), string.Join("\n", Errors));
			Assert.NotNull(Pool.PlayerAttacks.GetComponentInChildren<PlayerMeleeArea>());
			Step(30);
			Assert.False(player.Melee.IsMeleeing());
			NoErrors();
		}

	
		[Fact]
		public void HitsDamageTheEnemyByTheSourceAndThePlayerByOne()
		{
			var player = StartPlay();
			Room();
			// The enemy is placed at (5,0,5), away from the player. Two frames let it initialise,
			// after which it is expected to have 50 HP.
			var enemy = UnityEngine.Object.Instantiate(EnemyPrefab<KnifeRoboko>("KnifeRoboko"), new Vector3(5, 0, 5), Quaternion.identity);
			Step(2);
			Assert.Equal(50, enemy.Hp);

			Press("<Mouse>/leftButton");
			var bullet = Pool.PlayerAttacks.GetComponentInChildren<PlayerGunBullet>();
			// The collision is fed straight to the enemy's hitter with the pooled bullet as the
			// source. The handgun's damage of 10 gives 50 → 40, and the same 10 is added to the
			// player's total gun damage.
			enemy.mainAttackHitter.ProcessHit(new HitInfo(enemy.transform.position, Vector3.back, enemy.mainAttackHitter, bullet));
			Assert.Equal(40, enemy.Hp);
			Assert.Equal(10, PlayerStatus.Current.totalGunDamage);

			// The player loses one HP whatever the hit's strength, then hit-stop and invincibility.
			player.mainAttackHitter.ProcessHit(KnifeHit(player, 30));
			Assert.Equal(4, PlayerStatus.Current.Hp);
			Assert.Equal(0f, Time.timeScale);
			Assert.True(player.IsInvincible());
			// This hit goes to Player.ProcessHit instead of the hitter and lands during
			// invincibility, so HP stays at 4.
			player.ProcessHit(KnifeHit(player, 30));
			Assert.Equal(4, PlayerStatus.Current.Hp);
			Step(20);
			// After 20 frames the hit-stop has ended and time scale is back to 1.
			Assert.Equal(1f, Time.timeScale);
			NoErrors();
		}

		[Fact]
		public void SpawnedEnemyChasesThePlayerAndItsDeathPaysExpCoinsAndTheDeadEvent()
		{
			var player = StartPlay();
			Room();
			// A one-entry spawn table: a KnifeRoboko of type MeleeRoboko, at most one at a time.
			var table = ScriptableObject.CreateInstance<EnemyScriptableObject>();
			table.spawnInfos = new[] { new EnemySpawnInfo { enemy = EnemyPrefab<KnifeRoboko>("KnifeRoboko"), maxSpawn = 1 } };
			table.spawnInfos[0].enemy.enemyType = EnemyTypes.MeleeRoboko;
			// A designated enemy of the same type already fills that type's maxSpawn.
			var designated = UnityEngine.Object.Instantiate(table.spawnInfos[0].enemy, new Vector3(-8, 0, -8), Quaternion.identity);
			// The designated enemy passed to this spawner has the same type, so Spawn returns
			// null.
			Assert.Null(new EnemySpawner(PlayingManager.Inst.NavMeshPath, 2f, new Enemy[] { designated }).Spawn(PlayingManager.Inst.Room.transform, Vector3.zero, table));
			// The designated enemy is destroyed before the second spawner is built, and that
			// spawner is given no designated list.
			UnityEngine.Object.Destroy(designated.gameObject);
			var spawner = new EnemySpawner(PlayingManager.Inst.NavMeshPath, 2f);
			var enemy = spawner.Spawn(PlayingManager.Inst.Room.transform, Vector3.zero, table);
			// The spawned enemy is expected at least 5 units from the player. A second Spawn
			// returns null because maxSpawn is 1.
			Assert.True(Vector3.Distance(enemy.transform.position, player.transform.position) >= 5f);
			Assert.Null(spawner.Spawn(PlayingManager.Inst.Room.transform, Vector3.zero, table));

			float start = Vector3.Distance(enemy.transform.position, player.transform.position);
			Step(30);
			// Over 30 frames the enemy is expected to close more than 1 unit of its starting
			// distance.
			Assert.True(Vector3.Distance(enemy.transform.position, player.transform.position) < start - 1f, "the enemy did not close in");

			var listener = new Listener();
			KdSubject.AddListener<TargetEventData>(listener);
			int exp = SaveManager.Inst.Game.StockedExp;
			// A 100-strength knife hit kills the enemy. The test expects one stocked exp, one Dead
			// event and one dropped money object.
			enemy.ProcessHit(KnifeHit(enemy, 100));
			KdSubject.RemoveListener<TargetEventData>(listener);
			Assert.True(enemy.IsDead() && spawner.IsAllDead());
			Assert.Equal(exp + 1, SaveManager.Inst.Game.StockedExp);
			Assert.Equal(1, listener.dead);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<DropMoney>());
			Step(30);
			NoErrors();
		}

		/// <summary>
		/// Job 21, parry and interact. The knife's parry check and the interact reach are physics
		/// overlap queries, which the stand-in never answers, so the test hands over what they
		/// would find: the parriable collider of the enemy's swing, and the event in reach. The
		/// enemy's sensor ray never sees the player either, so the test starts its swing.
		/// </summary>
		[Fact]
		public void KnifeParryStunsTheSwingingEnemyAndInteractRunsTheEventInReach()
		{
			var player = StartPlay();
			Room();
			var prefab = EnemyPrefab<KnifeRoboko>("KnifeRoboko");
			// The knife enemy gets its own skeleton data. KnifeSwing lasts 0.6 s and raises the
			// Melee event at 0.1 s, and Parried lasts 0.5 s. The enemy's swing and the parry
			// reaction both play these animations.
			prefab.skAnim.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
			prefab.skAnim.skeletonDataAsset.atlasAssets = new[] { ScriptableObject.CreateInstance<AtlasAssetBase>() };
			var data = prefab.skAnim.skeletonDataAsset.GetSkeletonData(true);
			data.AddAnimation("Melee/KnifeSwing", 0.6f);
			data.AddEvent("Melee/KnifeSwing", 0.1f, "Melee");
			data.AddAnimation("Melee/Parried", 0.5f);
			// The enemy's swing prefab: a melee area with 0.1 s on and 0.3 s off timings, plus a
			// Parriable whose collider points back to it.
			var swing = Resources.CreatePrefab("EnemyKnife", typeof(Rigidbody), typeof(EnemyMeleeArea), typeof(Parriable));
			var area = Filled(swing.GetComponent<EnemyMeleeArea>());
			(area.colOnDuration, area.colOffDuration) = (0.1f, 0.3f);
			var col = Node(swing, "Col", typeof(SphereCollider), typeof(ParriableCol));
			col.GetComponent<ParriableCol>().parriable = swing.GetComponent<Parriable>();
			Set(area, "col", col.transform);
			Set(swing.GetComponent<Parriable>(), "damageArea", area);
			Set(prefab, "meleePrefab", swing.transform);
			Set(prefab, "meleeScale", 1f);
			// The enemy stands 1 unit to the player's right.
			var enemy = UnityEngine.Object.Instantiate(prefab, player.transform.position + Vector3.right, Quaternion.identity);
			Step(2);
			// fsm is a non-public field of Enemy, read by reflection, so the test can force and
			// read states.
			var fsm = (MonsterLove.StateMachine.StateMachine<EnemyStates, Driver>)typeof(Enemy).GetField("fsm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(enemy);
			fsm.ChangeState(EnemyStates.Melee);
			// Ten frames let the KnifeSwing reach its Melee event, so the enemy's swing has
			// spawned before the player swings.
			Step(10);
			InputState.Set("<Mouse>/rightButton", 1f);
			Step(4);
			InputState.Set("<Mouse>/rightButton", 0f);
			var knife = Pool.PlayerAttacks.GetComponentInChildren<PlayerMeleeArea>();
			var enemySwing = enemy.GetComponentInChildren<EnemyMeleeArea>().GetComponent<Rigidbody>();
			// Both swings must have collisions on before the parry, or the following assertions
			// would not show that the parry switched the enemy's swing off.
			Assert.True(knife.GetComponent<Rigidbody>().detectCollisions && enemySwing.detectCollisions);

			// Calling OnParry on the swing's Parriable stands in for the overlap the knife would
			// find. The swing's collisions go off, the enemy enters Stun and plays Melee/Parried.
			enemySwing.GetComponentInChildren<ParriableCol>().parriable.OnParry(Vector3.right);
			Assert.False(enemySwing.detectCollisions);
			Assert.Equal(EnemyStates.Stun, fsm.State);
			Assert.Equal("Melee/Parried", enemy.skAnim.AnimationState.GetCurrent(0).Animation.Name);
			// Forty frames outlast the stun, and the enemy is expected to return to Move.
			Step(40);
			Assert.Equal(EnemyStates.Move, fsm.State);

			var ev = new GameObject("Event").AddComponent<PlayerEvent>();
			// The event is placed in the interact component's current slot. F is then expected to
			// start it and disable the Fire action.
			Set(player.Interact, "current", ev);
			Press("<Keyboard>/f");
			Assert.True(ev.IsExecuting && !InputManager.Inst.Fire.enabled);
			NoErrors();
		}

		[Fact]
		public void ShortRangeBossParriedDuringItsJumpMovesAgain()
		{
			var player = StartPlay();
			// A 20 × 20 boss room around the origin, given as its two corners.
			var room = new GameObject("BossRoom").AddComponent<BossRoom>();
			(room.minCorner, room.maxCorner) = (new Vector3(-10, 0, -10), new Vector3(10, 0, 10));
			PlayingManager.Inst.Room = room;
			var prefab = EnemyPrefab<ShortRangeRobokoBoss>("ShortRangeRobokoBoss");
			var go = prefab.gameObject;
			// The boss gets a dash, a target jump and its effect, spear and light children. The
			// three decision sets are left empty.
			foreach (var t in new[] { typeof(RobokoDash), typeof(KdCharacterTargetJump) }) go.AddComponent(t);
			Filled(go.GetComponent<RobokoDash>());
			Set(go.GetComponent<RobokoDash>(), "ghost", Node(go, "Ghost"));
			Filled(prefab);
			Set(prefab, "superMeleeChargeEffect", Node(go, "Charge"));
			Set(prefab, "superMeleeChargeEndEffect", Node(go, "ChargeEnd"));
			Set(prefab, "windmillSmoke", Node(go, "Smoke", typeof(ParticleSystem)).GetComponent<ParticleSystem>());
			var spear = Node(go, "Spear", typeof(ReflectSpear), typeof(Parriable));
			spear.GetComponent<ReflectSpear>().parriable = spear.GetComponent<Parriable>();
			Set(prefab, "reflectSpear", spear.GetComponent<ReflectSpear>());
			var light = Node(go, "Light", typeof(Light), typeof(LightEffect)).GetComponent<LightEffect>();
			Set(light, "targetLight", light.GetComponent<Light>());
			Set(light, "settings", new[] { new LightEffect.LightSetting() });
			Set(prefab, "windmillLight", light);
			foreach (var f in new[] { "dashDecision", "superMeleeDecision", "windMillDecision" }) Set(prefab, f, new DecisionSet());
			// A long charge keeps it on the ground; Repeat with a long delay keeps it standing until
			// the test picks its state.
			Set(prefab, "superMeleeWait", new WaitPair { delay = 9 });
			// Stun lasts 0.5 s. Repeat mode with a 99 s delay keeps the boss from picking a state
			// on its own.
			Set(prefab, "stunDuration", 0.5f);
			Set(prefab, "isRepeatState", true);
			Set(prefab, "repeatDelay", 99f);
			// debugSkipInit is set before instantiating, so the clone carries it.
			prefab.debugSkipInit = true;
			var boss = UnityEngine.Object.Instantiate(prefab, player.transform.position + Vector3.right * 5, Quaternion.identity);
			Step(2);
			var fsm = (MonsterLove.StateMachine.StateMachine<EnemyStates, Driver>)typeof(Enemy).GetField("fsm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(boss);
			// SpecialJump is forced. Five frames in, the boss's character movement is expected to
			// be off.
			fsm.ChangeState(EnemyStates.SpecialJump);
			Step(5);
			Assert.False(boss.CharacterMovement.enabled);

			// A parry mid-jump is expected to stun the boss, and after the stun the return to Move
			// switches movement back on.
			boss.OnParry(Vector3.right);
			Assert.Equal(EnemyStates.Stun, fsm.State);
			Until(() => fsm.State == EnemyStates.Move);
			Assert.True(boss.CharacterMovement.enabled);
			NoErrors();
		}

		[Fact]
		public void EnemyDamageRules()
		{
			StartPlay();
			Room();
			var enemy = UnityEngine.Object.Instantiate(EnemyPrefab<KnifeRoboko>("KnifeRoboko"), new Vector3(5, 0, 5), Quaternion.identity);
			Step(2);
			// Hit returns the HP lost by one ProcessHit, so each assertion reads the damage of a
			// single hit.
			int Hit(HitInfo hit) { int before = enemy.Hp; enemy.ProcessHit(hit); return before - enemy.Hp; }

			// A plain 4-damage knife hit takes 4 HP.
			Assert.Equal(4, Hit(KnifeHit(enemy, 4)));
			// The knife adds before the multiplier and rounds up: (3 + 2) * 1.5 = 7.5 -> 8.
			Assert.Equal(8, Hit(KnifeHit(enemy, 3, 2, 1.5f)));
			// DamagePercent 150 gives 4 × 1.5 = 6. Reset to 100 afterwards.
			PlayerStatus.Current.DamagePercent = 150;
			Assert.Equal(6, Hit(KnifeHit(enemy, 4)));
			PlayerStatus.Current.DamagePercent = 100;
			// The normal-enemy bonus, fVal1 = 50 from StartPlay, also gives 4 × 1.5 = 6.
			PlayerStatus.Current.enableNormalEnemyDamageUp = true;
			Assert.Equal(6, Hit(KnifeHit(enemy, 4)));
			PlayerStatus.Current.enableNormalEnemyDamageUp = false;
			// A boss-only bonus leaves normal enemies alone; a weak spot doubles.
			PlayerStatus.Current.enableBossDamageUp = true;
			// With Knife marked as the enemy's weak spot, a 2-damage knife hit costs 4. The boss
			// bonus switched on just above is not applied.
			Set(enemy, "weakFlag", DamageSourceFlags.Knife);
			Assert.Equal(4, Hit(KnifeHit(enemy, 2)));

			// A boss takes the boss bonus, not the normal-enemy one; a strong boss (stage 3 on) has
			// 1.5 times the HP, in easy mode too. (No frame runs: its Start wants a boss room.)
			var bossPrefab = EnemyPrefab<Boss>("Boss");
			// Stage progress 3 makes the boss strong: maxHp 100 × 1.5 = 150, and the test expects
			// this in easy mode too.
			bossPrefab.maxHp = 100;
			(SaveManager.Inst.Game.stageStatus.stageProgress, SaveManager.Inst.Game.difficulty) = (3, Difficulty.Easy);
			SkillLoader.GetSkillSetting(SkillIds.BossDamageUp).fVal1 = 25;
			PlayerStatus.Current.enableNormalEnemyDamageUp = true;
			var boss = UnityEngine.Object.Instantiate(bossPrefab);
			Assert.Equal((true, 150, 150), (boss.IsStrong, boss.maxHp, boss.Hp));
			// With the boss bonus at 25 and the normal bonus also on, 4 × 1.25 = 5, so HP 150 →
			// 145. Only the boss bonus is applied.
			boss.ProcessHit(KnifeHit(boss, 4));
			Assert.Equal(145, boss.Hp);
			// DestroyImmediate removes the boss before any frame runs.
			UnityEngine.Object.DestroyImmediate(boss.gameObject);
		}
	
		[Fact]
		public void PlayerHpRulesAndReviveOnce()
		{
			// The player starts with 2 instant HP and 2 revivable HP.
			var player = StartPlay(st => { st.InstantHp = 2; st.revivableHp = 2; });
			var room = Room();
			var st = PlayerStatus.Current;
			// Instant HP takes damage first, point for point; the rest comes off HP.
			st.HpDamage(-3);
			Assert.Equal((0, 4), (st.InstantHp, st.Hp));
			st.HpRecovery(10);
			Assert.Equal(5, st.Hp);

			// Death with revivable HP revives with it once; the next death is game over.
			st.Hp = 1;
			player.ProcessHit(KnifeHit(player, 1));
			RunUntil(() => player.Hp > 0);
			Assert.Equal((2, 0), (st.Hp, st.revivableHp));
			// The second death is allowed only once invincibility is gone and Fire input is back.
			RunUntil(() => !player.IsInvincible() && InputManager.Inst.Fire.enabled);
			st.Hp = 1;
			player.ProcessHit(KnifeHit(player, 1));
			Step(90);
			Assert.True(player.IsReallyDead());
			// After 90 frames the player is really dead, the dead animation flag is set and the
			// room is deactivated.
			Assert.True(player.Character.animParam.dead && !room.gameObject.activeSelf);
			NoErrors();
		}

		[Fact]
		public void OwnedGunAmmoAndUpgradeRules()
		{
			var player = StartPlay();
			var st = PlayerStatus.Current;
			// Rounded up: 10 at rate 0.25 gives 3; the max-ammo bonus applies on top (3 * 1.25 -> 4).
			Assert.Equal(3, new OwnedGun(GunIds.Handgun, 0.25f).ammo);
			st.maxAmmoUpRate = 0.25f;
			// With maxAmmoUpRate 0.25, 3 × 1.25 = 3.75, rounded up to 4. The extra round is
			// reported as bonus ammo (1).
			var gun = new OwnedGun(GunIds.Handgun, 0.25f);
			Assert.Equal((4, 1), (gun.ammo, gun.GetBonusAmmo()));
			// Firing 9 from 4 rounds is expected to leave 0 and an empty gun, not a negative
			// count.
			gun.OnShot(9);
			Assert.True(gun.ammo == 0 && gun.IsEmpty());
			st.maxAmmoUpRate = 0;

			// An empty gun does not fire.
			st.EquipedGun.ammo = 0;
			Press("<Mouse>/leftButton");
			Assert.Empty(Pool.PlayerAttacks.GetComponentsInChildren<PlayerGunBullet>());

			st.EquipedGun.ammo = 10;
			// The two upgrades add 0.5 to damage (1 → 2) and take 0.2 off cooldown twice (1 →
			// 0.6). Ammo goes 10 × 1.5 = 15, then ×100, and the test expects 999. The gun is
			// marked upgraded and listed once.
			st.UpgradeGun(0.5f, 0.2f, 1.5f);
			st.UpgradeGun(0.5f, 0.2f, 100f);
			var handgun = st.EquipedGun;
			Assert.Equal((2f, 0.6f, 999, true), (handgun.damageMulti, (float)Math.Round(handgun.cooldownMulti, 2), handgun.ammo, handgun.isUpgraded));
			Assert.Single(st.UpgradeGuns);
			// Cool time is the table's 0.5 s times the 0.6 multiplier, 0.3 s.
			Assert.Equal(0.5f * 0.6f, player.Gun.GetCoolTime(), 3);
		}

		[Fact]
		public void GunListRules()
		{
			var player = StartPlay();
			var st = PlayerStatus.Current;
			// Equipping the speed shotgun is expected to raise movement speed to 1.3×.
			st.GainGun(GunIds.SpeedShotgun);
			st.EquipedGun.ammo = 1;
			Assert.Equal(1.3f, player.Movement.MovementSpeedMultiplier, 3);
			// Gaining an owned gun replaces it with a fresh one and equips it once.
			st.GainGun(GunIds.SpeedShotgun);
			Assert.Equal((2, 4), (st.OwnGuns.Count, st.EquipedGun.ammo));
			Assert.Equal(1.3f, player.Movement.MovementSpeedMultiplier, 3);
			Assert.True(SaveManager.Inst.Game.findGuns[(int)GunIds.SpeedShotgun]);

			// GunChangeR goes to the next gun and wraps around.
			st.GainGun(GunIds.RocketLauncher);
			Press("<Keyboard>/e");
			Assert.Equal(GunIds.Handgun, st.EquipedGunId);
			Assert.Equal(1f, player.Movement.MovementSpeedMultiplier, 3);
			Press("<Keyboard>/q");
			Assert.Equal(GunIds.RocketLauncher, st.EquipedGunId);

			// Removing the equipped gun equips the first one left; the history keeps every gun.
			st.RemoveGun(GunIds.RocketLauncher);
			Assert.Equal(GunIds.Handgun, st.EquipedGunId);
			st.RemoveGun(GunIds.Handgun);
			st.RemoveGun(GunIds.SpeedShotgun);
			Assert.True(st.HasNoGun() && st.EquipedGun == null);
			// The history lists guns in the order first gained, even after all of them are
			// removed.
			Assert.Equal(new[] { GunIds.Handgun, GunIds.SpeedShotgun, GunIds.RocketLauncher }, st.GetGunHistory());
			NoErrors();
		}
	}
}
