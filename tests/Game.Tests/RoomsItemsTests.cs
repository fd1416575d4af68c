/*
 * Tests for battle rooms, treasure chests and pickups, the gun and skill pools, the shop and the
 * random events. The static helpers build each prefab with Resources.CreatePrefab and fill private
 * fields by name with Set. StartRun registers the Player, Camera and DropItemSpawner prefabs
 * before Boot, then waits for a live PlayingManager with a Player. MakeRoom then Inits a room and
 * makes it PlayingManager.Inst.Room, so it needs StartRun to have run first. The tests drive
 * frames with Step and RunUntil and check PlayerStatus.Current and StageStatus.Current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvimex;
using Cinemachine;
using PathologicalGames;
using Alvimex.RandomEvents;
using Spine.Unity;
using UnityEngine;
using Xunit;
using static Host.Scenes;

namespace Game.Tests
{
	/// <summary>
	/// Jobs 15-19: battle rooms, chests and pickups, the gun/skill pools, the shop and the random
	/// events. The Stage scene, the prefabs and the content tables are not written, so the
	/// helpers below build the minimum a scene and its prefabs would hold.
	/// </summary>
	public class RoomsItemsTests : GameTest
	{
		// ---- prefabs the Stage scene would hold ----

		static EffectDefine Fx() => new EffectDefine { effect = Resources.CreatePrefab("Fx") };

		static GameObject PlayerPrefab()
		{
			// The player object carries every component the run looks up on it, and the Emotion
			// child gets its own SkeletonAnimation before it is assigned to the player.
			var p = Resources.CreatePrefab("Player", typeof(Rigidbody), typeof(CharacterController), typeof(KdCharacter), typeof(KdCharacterMovement), typeof(PlayerGun), typeof(Player));
			var player = p.GetComponent<Player>();
			Set(player, "deadEffect", Fx());
			Set(player, "damageEffect", Fx());
			player.floatingTextPos = Child(p, "FloatingText").transform;
			player.cameraTarget = p.transform;
			p.layer = LayerMasks.playerLayer;
			var emotion = Child<Emotion>(p, "Emotion");
			Set(emotion, "skAnimation", Child<SkeletonAnimation>(emotion.gameObject, "Anim"));
			Set(player, "emotion", emotion);
			return p;
		}

		static GameObject DropItemSpawnerPrefab()
		{
			// One DropItemSpawner prefab carries both the coin and the chest prefab, so a money
			// chest and a coin drop come from the same spawner.
			var go = Resources.CreatePrefab("DropItemSpawner", typeof(DropItemSpawner));
			var money = Resources.CreatePrefab("Money", typeof(Rigidbody), typeof(DropMoney));
			var dm = money.GetComponent<DropMoney>();
			// Each coin is worth 1 gold, so the 5 coins a money chest ejects (moneyNum below) add
			// up to the 5 money that Job16 expects.
			Set(dm, "gold", 1);
			dm.needInteract = false;
			Set(dm, "getEffect", Fx());
			Set(dm, "platformCol", money.AddComponent<BoxCollider>());
			var sprite = Child<SpriteRenderer>(money, "Sprite");
			sprite.sharedMaterial = new Material((Shader)null);
			Set(dm, "spriteRenderer", sprite);
			Set(go.GetComponent<DropItemSpawner>(), "moneyPrefab", money.transform);
			Set(go.GetComponent<DropItemSpawner>(), "treasureBoxPrefab", TreasureBoxPrefab());
			return go;
		}

		static TreasureBox TreasureBoxPrefab()
		{
			// The chest drops one of three item prefabs (hp, skill or gun), each built by
			// ItemPrefab with its own object.
			var box = Resources.CreatePrefab("TreasureBox", typeof(TreasureBox));
			var tb = box.GetComponent<TreasureBox>();
			var anim = Child<SkeletonAnimation>(box, "Anim");
			anim.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
			var data = anim.skeletonDataAsset.GetSkeletonData(true);
			// Each animation is 1 second long, with a Land event at 0.3 s and an Open event at 0.6
			// s, so an opening chest reaches Open well inside the 120 frames that Opened waits.
			foreach (var a in new[] { "Normal", "Skill", "Gun", "Boss" })
			{
				data.AddAnimation(a, 1f);
				data.AddEvent(a, 0.3f, "Land");
				data.AddEvent(a, 0.6f, "Open");
			}
			Set(tb, "skAnim", anim);
			Set(tb, "col", box.AddComponent<BoxCollider>());
			Set(tb, "moneyNum", 5);
			// Three eject points, matching the three-element arrays given to the clip fields
			// below.
			Set(tb, "ejectPoints", new[] { Child(box, "E0").transform, Child(box, "E1").transform, Child(box, "E2").transform });
			foreach (var f in new[] { "landEffect", "openEffect" }) Set(tb, f, Fx());
			foreach (var f in new[] { "openClips", "landClips", "positiveClips" }) Set(tb, f, new AudioClip[3]);
			Set(tb, "hpPrefab", ItemPrefab<DropHp>("DropHp"));
			Set(tb, "skillPrefab", ItemPrefab<DropSkill>("DropSkill"));
			Set(tb, "gunPrefab", ItemPrefab<DropGun>("DropGun"));
			return tb;
		}

		static FukidashiPoint Talk(GameObject parent)
		{
			// The same bubble prefab serves as both the plain and the item speech prefab of the
			// point.
			var bubble = Resources.CreatePrefab("Fukidashi", typeof(RectTransform), typeof(CanvasGroup), typeof(Fukidashi));
			Set(bubble.GetComponent<Fukidashi>(), "titleText", Child<TMPro.TextMeshProUGUI>(bubble, "Title"));
			Set(bubble.GetComponent<Fukidashi>(), "bodyText", Child<TMPro.TextMeshProUGUI>(bubble, "Body"));
			// The point is a child of the item or character passed in, so every talker gets its
			// own point.
			var point = Child<FukidashiPoint>(parent, "Fukidashi");
			Set(point, "fukidashiPrefab", bubble.GetComponent<Fukidashi>());
			Set(point, "itemFukidashiPrefab", bubble.GetComponent<Fukidashi>());
			Set(point, "rareColors", new Color[5]);
			return point;
		}

		static PriceCanvas PricePrefab()
		{
			var go = Resources.CreatePrefab("PriceCanvas", typeof(RectTransform), typeof(Canvas), typeof(PriceCanvas));
			Set(go.GetComponent<PriceCanvas>(), "frame", Child(go, "Frame").GetComponent<RectTransform>());
			Set(go.GetComponent<PriceCanvas>(), "textMesh", Child<LocalizeTextMeshPro>(go, "Text"));
			return go.GetComponent<PriceCanvas>();
		}

		static T ItemPrefab<T>(string name) where T : DropItem
		{
			// Every drop item gets a pickup effect, a speech point, a price canvas and a skeleton
			// with empty skill and gun material tables. Only DropSkill and DropHp then get the
			// extra fields their type adds.
			var go = Resources.CreatePrefab(name, typeof(Rigidbody), typeof(T));
			var item = go.GetComponent<T>();
			Set(item, "getEffect", Fx());
			item.fukidashiPoint = Talk(go);
			Set(item, "priceCanvasPrefab", PricePrefab());
			item.skAnimation = Child<SkeletonAnimation>(go, "Anim");
			item.isParallel = true;
			item.skAnimation.gameObject.AddComponent<SkillMaterialSetter>().skillMaterials = new SkillMaterial[0];
			item.skAnimation.gameObject.AddComponent<GunMaterialSetter>().gunMaterials = new GunMaterial[0];
			if (item is DropSkill)
			{
				var shield = Resources.CreatePrefab("ShieldKun", typeof(PlayerShieldKun)).GetComponent<PlayerShieldKun>();
				shield.main = shield.transform;
				Set(shield, "colRotator", shield.transform);
				Set(item, "shieldKunPrefab", shield);
			}
			// needInteract is cleared for every item kind. Job16 still shows that touching a
			// DropGun does not give the gun; Execute does.
			item.needInteract = false;
			if (item is DropHp)
			{
				// A DropHp gets three hp sprites and three effects, plus a separate effect for the
				// 5-hp case.
				Set(item, "spriteRenderer", go.AddComponent<SpriteRenderer>());
				Set(item, "hpSprites", new Sprite[3]);
				Set(item, "effects", new[] { Child(go, "Fx1"), Child(go, "Fx2"), Child(go, "Fx3") });
				Set(item, "effectHp5", Child(go, "Fx5"));
				Set(item, "itemEffectPrefab", Resources.CreatePrefab("ItemEffect"));
			}
			return item;
		}


		static Entrance[] Entrances()
		{
			// One template entrance is built and then cloned four times, so all four doors share
			// its child layout.
			var prefab = Resources.CreatePrefab("Entrance", typeof(Rigidbody), typeof(Entrance));
			var e = prefab.GetComponent<Entrance>();
			var doorGo = Child(prefab, "Door");
			var sprite = Child<SpriteRenderer>(doorGo, "Sprite");
			var door = doorGo.AddComponent<EntranceDoor>();
			Set(door, "doorSprite", sprite.transform);
			Set(door, "col", Child(doorGo, "Col"));
			Set(e, "door", door);
			Set(e, "onObject", Child(prefab, "On"));
			Set(e, "offObject", Child(prefab, "Off"));
			Set(e, "moveCol", Child<EntranceMoveCol>(prefab, "MoveCol"));
			Set(e, "rigid", prefab.GetComponent<Rigidbody>());
			var list = new Entrance[4];
			// SetDir gets 0 to 3, one per point in MakeRoom's entrancePoints (+z, +x, -z, -x).
			// Job15 then checks the door at index 0, the side that has a neighbor.
			for (int i = 0; i < 4; i++)
			{
				list[i] = UnityEngine.Object.Instantiate(e);
				list[i].SetDir(i);
			}
			return list;
		}

		/// <summary>A room as the dungeon asset's prefab holds it, made live and Init'ed like MakeRoom does.</summary>
		static T MakeRoom<T>(RoomType type, Action<T> setFields = null) where T : StageRoom
		{
			// The object stays inactive while the room is added and setFields runs. Unity holds
			// back Awake until SetActive(true), so the room's Awake sees the fields already set.
			var go = new GameObject(typeof(T).Name);
			go.SetActive(false);
			var room = go.AddComponent<T>();
			room.entrancePoints = new[] { new Vector3(0, 0, 30), new Vector3(30, 0, 0), new Vector3(0, 0, -30), new Vector3(-30, 0, 0) };
			setFields?.Invoke(room);
			go.SetActive(true);
			// The room sits at (0,0) with a single Battle neighbor at (0,-1) in slot 0, so only
			// one side leads anywhere.
			var data = new RoomData(0, 0) { type = type, instance = room };
			data.neighbors[0] = new RoomData(0, -1) { type = RoomType.Battle };
			room.Init(data, new EntranceAsset(null, Entrances()));
			PlayingManager.Inst.Room = room;
			return room;
		}

		/// <summary>The player touching an item, as the engine's physics reports it.</summary>
		static void Touch(Component item)
		{
			// OnTriggerEnter is called on the item directly, with the player's CharacterController
			// as the collider, so no physics step is needed.
			item.SendMessage("OnTriggerEnter", PlayingManager.Inst.Player.GetComponent<CharacterController>());
		}

		static T Opened<T>(TreasureType type) where T : DropItem
		{
			// The chest drops at the current room's center, so MakeRoom must have set
			// PlayingManager.Inst.Room.
			DropItemSpawner.Inst.DropTreasureBox(PlayingManager.Inst.Room.center, type);
			// Waits at most 120 frames for the chest's item of type T to appear active. The First
			// below throws if none did.
			RunUntil(() => UnityEngine.Object.FindObjectsOfType<T>().Any(i => i.gameObject.activeSelf), 120);
			return UnityEngine.Object.FindObjectsOfType<T>().First(i => i.gameObject.activeSelf);
		}

		/// <summary>
		/// Redraws the pools with only the given gun and skill left: every other gun is in the run's
		/// history and every other skill owned while the pools are drawn.
		/// </summary>
		static void OnlyInPools(GunIds gun, SkillIds skill)
		{
			var status = PlayerStatus.Current;
			// Only the skills the player does not already own are collected, so the cleanup below
			// never removes a skill that was owned before.
			var otherSkills = AssetManager.Get<SkillScriptableObject>("SkillScriptableObject").settings.Select(x => x.id).Where(id => id != skill && !status.HasSkill(id)).ToList();
			// The other guns stay in the history after the call. Only the skill ownership is
			// undone.
			status.GetGunHistory().AddRange(AssetManager.Get<GunScriptableObject>("GunScriptableObject").gunData.Select(g => g.id).Where(id => id != gun));
			status.OwnSkills.AddRange(otherSkills);
			// The pools are redrawn while the extra skills are owned. Removing them before this
			// call would put them back in the skill pool.
			PlayingManager.Inst.ResetRandoms();
			// With X owned beforehand, X is not in otherSkills and stays owned. Every skill added
			// two lines up is removed again.
			status.OwnSkills.RemoveAll(otherSkills.Contains);
		}

		static ShopChan ShopChanOf(ShopRoom room)
		{
			var go = new GameObject("ShopChan");
			// Inactive until every field is set, as in MakeRoom, so the shopkeeper's Awake sees a
			// full setup.
			go.SetActive(false);
			go.transform.SetParent(room.transform, false);
			go.AddComponent<Rigidbody>();
			go.AddComponent<BoxCollider>();
			var target = go.AddComponent<ShopChanTarget>();
			var chan = go.AddComponent<ShopChan>();
			var anim = Child<SkeletonAnimation>(go, "Anim");
			var talk = Talk(go);
			// With maxHp 10 and maxHit 1, Job18 expects a single ProcessHit to mark the shopkeeper
			// dead.
			target.maxHp = 10;
			var effect = anim.gameObject.AddComponent<SpineCharacterEffect>();
			Set(effect, "meshRenderer", anim.gameObject.AddComponent<MeshRenderer>());
			Set(target, "charaEffect", effect);
			foreach (var (f, v) in new (string, object)[] { ("skAnim", anim), ("headDir", Child(go, "Head")), ("maxHit", 1), ("fukidashiPoint", talk), ("damageMessageId", "M_Hit") }) Set(target, f, v);
			// The shopkeeper has its own hp, gun and skill prefabs. Job18 counts 7 priced items
			// under it.
			foreach (var (f, v) in new (string, object)[] { ("skAnim", anim), ("fukidashiPoint", talk), ("shopDiscountGear", Child(go, "Gear")), ("greeting", "M_Shop"),
				("hpPrefab", ItemPrefab<DropHp>("DropHp")), ("gunPrefab", ItemPrefab<DropGun>("DropGun")), ("skillPrefab", ItemPrefab<DropSkill>("DropSkill")) }) Set(chan, f, v);
			go.SetActive(true);
			return chan;
		}

		/// <summary>The event robot as the event room prefab holds it, with the InstantHpShop event under it.</summary>
		static EventRoboko RobokoWithInstantHpShop(GameObject room)
		{
			var go = new GameObject("Roboko");
			go.SetActive(false);
			go.transform.SetParent(room.transform, false);
			go.AddComponent<Rigidbody>();
			go.AddComponent<CharacterController>();
			var target = go.AddComponent<EventRobokoTarget>();
			target.skAnim = Child<SkeletonAnimation>(go, "Anim");
			target.floatingTextPos = go.transform;
			var roboko = go.AddComponent<EventRoboko>();
			Set(roboko, "target", target);
			// The child is named after the InstantHpShop enum value and starts inactive. Job19
			// expects it to be active once the room picks that event.
			var content = Child(go, nameof(RandomEventIds.InstantHpShop));
			content.SetActive(false);
			var shop = content.AddComponent<InstantHpShop>();
			// Three offers priced 5, 10 and 15. Job19 buys the 10 one and expects 2 instant hp for
			// it.
			foreach (var (f, v) in new (string, object)[] { ("prices", new[] { 5, 10, 15 }), ("greeting", "M_Greet"), ("thanks", "M_Thanks"), ("noMoney", "M_NoMoney"), ("fukidashiPoint", Talk(content)), ("dropInstantHpPrefab", ItemPrefab<DropInstantHp>("DropInstantHp")) }) Set(shop, f, v);
			go.SetActive(true);
			return roboko;
		}

		static EnemyScriptableObject EnemyTable()
		{
			var prefab = Resources.CreatePrefab("Enemy", typeof(Rigidbody), typeof(CharacterController), typeof(Enemy));
			var enemy = prefab.GetComponent<Enemy>();
			enemy.skAnim = Child<SkeletonAnimation>(prefab, "Anim");
			enemy.floatingTextPos = prefab.transform;
			var so = ScriptableObject.CreateInstance<EnemyScriptableObject>();
			// The table holds this one enemy only, so every enemy a battle room spawns in these
			// tests is this prefab.
			so.spawnInfos = new[] { new EnemySpawnInfo { enemy = enemy, sample = 1, maxSpawn = 10 } };
			return so;
		}

		/// <summary>
		/// A dungeon run in slot 0 with the content tables, the Player, Camera and DropItemSpawner
		/// prefabs, and a PlayingManager that has loaded (OnLoad ran ResetRandoms).
		/// </summary>
		protected PlayingManager StartRun(Difficulty difficulty = Difficulty.Normal, Challenges challenge = 0)
		{
			// Slot 0 is replaced with a fresh validated game, so earlier tests leave nothing in
			// it.
			SaveManager.Inst.data.games[0] = new GameData();
			SaveManager.Inst.data.games[0].Validate();
			SaveManager.Inst.SetSaveIndex(0);
			var game = SaveManager.Inst.Game;
			game.difficulty = difficulty;
			game.challenge = challenge;
			game.stageStatus = new StageStatus();
			// playerStatus is cleared, so the run starts without a carried-over player.
			game.playerStatus = null;
			// The prefabs are registered before Boot, so the asset load that RunUntil waits on
			// finds them.
			Asset("Player", PlayerPrefab());
			Asset("Camera", CameraPrefab());
			Asset("DropItemSpawner", DropItemSpawnerPrefab());
			Boot();
			RunUntil(AssetManager.IsAllLoaded);

			// StageType is set before the PlayingManager is created, so its startup sees None.
			GameManager.Inst.StageType = StageTypes.None;
			var pm = new GameObject("PlayingManager").AddComponent<PlayingManager>();
			RunUntil(() => pm.Player != null);
			Step(2);
			// The enemy table is written into the EnemySO property's backing field by name once
			// the manager is up, before any room can spawn.
			Set(pm, "<EnemySO>k__BackingField", EnemyTable());
			return pm;
		}


		// ---- job 15: battle room ----

		[Fact]
		public void Job15_BattleRoomSpawnsClosesDoorsAndOpensWithRewardWhenAllDead()
		{
			StartRun();
			// Three from enemyCount plus the one queued increase gives the 4 enemies expected
			// below. The increase is used up to 0.
			StageStatus.Current.enemyIncreaseCount = 1;
			var room = MakeRoom<BattleRoom>(RoomType.Battle, r => Set(r, "enemyCount", 3));
			room.EnterCenter();
			Step(5);

			var enemies = room.GetEnemies(false);
			Assert.Equal(4, enemies.Count);
			Assert.Equal(0, StageStatus.Current.enemyIncreaseCount);
			// Each enemy spawned at least 13 units from the player.
			Assert.All(enemies, e => Assert.True(Vector3.Distance(e.transform.position, PlayingManager.Inst.Player.transform.position) >= 13f));
			// The entrance asset is a private field of StageRoom, so it is read through
			// reflection.
			var entrances = (EntranceAsset)typeof(StageRoom).GetField("entranceAsset", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(room);
			Assert.True(entrances.entrances[0].IsClosed());

			foreach (var e in enemies.ToArray()) e.Kill();
			Step(90);
			// Killing all 4 enemies stocks 4 exp here. After 90 frames the room has also reopened
			// its door.
			Assert.Equal(4, SaveManager.Inst.Game.StockedExp);
			Assert.False(entrances.entrances[0].IsClosed());
			NoErrors();
		}


		// ---- job 16: treasure chests and pickups ----

		[Fact]
		public void Job16_ChestsOpenIntoHpSkillGunAndMoneyThatThePlayerTakes()
		{
			StartRun();
			MakeRoom<StageRoom>(RoomType.Battle);
			var status = PlayerStatus.Current;
			// Job18's price check implies Hp is 2 after this call, so the 2-point hp chest below
			// brings it to 4.
			status.HpDamage(-3);
			// With only Magnum and ShopDiscount left in the pools, the gun and skill chests can
			// only hold those.
			OnlyInPools(GunIds.Magnum, SkillIds.ShopDiscount);

			var hp = Opened<DropHp>(TreasureType.Hp2);
			// The chest counts as opened once its item is out.
			Assert.False(PlayingManager.Inst.Room.IsExistNotOpenedTreasure);
			Touch(hp);
			Assert.Equal(4, status.Hp);
			Assert.Equal(2, status.GetHps.Last());

			var skill = Opened<DropSkill>(TreasureType.Skill);
			Touch(skill);
			Assert.Equal(SkillIds.ShopDiscount, skill.Id);
			Assert.Contains(SkillIds.ShopDiscount, status.OwnSkills);

			var gun = Opened<DropGun>(TreasureType.Gun);
			// Touching a gun does not pick it up. Only Execute equips Magnum.
			Touch(gun);
			Assert.False(status.HasGun(gun.Id));
			gun.Execute();
			Assert.Equal(GunIds.Magnum, status.EquipedGunId);

			DropItemSpawner.Inst.DropTreasureBox(Vector3.zero, TreasureType.Money);
			Step(60);
			// Five coins of 1 gold each give the 5 money expected.
			foreach (var coin in UnityEngine.Object.FindObjectsOfType<DropMoney>()) Touch(coin);
			Assert.Equal(5, status.Money);
			NoErrors();
		}


		// ---- job 18: shop ----

		[Fact]
		public void Job18_ShopSellsAtDiscountTakesMoneyAndIsFreeOnceTheShopkeeperIsKilled()
		{
			StartRun();
			var room = MakeRoom<ShopRoom>(RoomType.Shop, r => { Set(r, "mainLight", Child(r.gameObject, "Light")); Set(r, "shopChanDeadLight", Child(r.gameObject, "DeadLight")); });
			var chan = ShopChanOf(room);
			room.EnterCenter();
			Step(3);
			var status = PlayerStatus.Current;
			status.GainMoney(100);
			// The expected hp price below depends on whether the slot holds 1 hp, with 50%
			// discount applied.
			status.ShopDiscount = 50;
			status.HpDamage(-3);

			var items = chan.GetComponentsInChildren<DropItem>().Where(i => i.ShopItem != null).ToList();
			Assert.Equal(7, items.Count);
			var hp = items.OfType<DropHp>().Single();
			int price = hp.ShopItem.hp == 1 ? 5 : 13;
			Assert.Equal(price, hp.ShopItem.Price);
			// Buying takes the price from the player's money and records it in shopchanPayMoney.
			hp.Execute();
			Assert.Equal(100 - price, status.Money);
			Assert.Equal(price, StageStatus.Current.shopchanPayMoney);
			Assert.Equal(2 + hp.ShopItem.hp, status.Hp);

			var gun = items.OfType<DropGun>().First();
			// Money set to zero, so the gun buy below fails and the gun is not owned.
			status.GainMoney(-status.Money);
			gun.Execute();
			Assert.False(status.HasGun(gun.Id));

			// One hit kills the shopkeeper, and the test expects prices to drop to 0 at once.
			// After 70 frames the same gun can be taken for free.
			chan.GetComponent<ShopChanTarget>().ProcessHit(new HitInfo(Vector3.right, Vector3.forward, null, null));
			Assert.True(StageStatus.Current.isShopChanDead);
			Assert.Equal(0, gun.ShopItem.Price);
			Step(70);
			gun.Execute();
			Assert.True(status.HasGun(gun.Id));
			NoErrors();
		}


		// ---- job 19: random events ----

		[Fact]
		public void Job19_EventRoomPicksOneUnmetEventAndItsShopGivesInstantHp()
		{
			StartRun();
			SaveManager.Inst.Game.hasTalkedEventRoboko = true;
			// OR of every flag. All but InstantHpShop are marked as occurred, so that event is the
			// only one left to pick.
			var all = Enum.GetValues(typeof(RandomEventIds)).Cast<RandomEventIds>().Aggregate((a, b) => a | b);
			StageStatus.Current.occuredEventIds = all & ~RandomEventIds.InstantHpShop;
			var room = MakeRoom<EventRoom>(RoomType.Event, r => Set(r, "eventRoboko", RobokoWithInstantHpShop(r.gameObject)));
			room.EnterCenter();
			Step(3);

			// Entering the room marks the picked event as occurred, so every flag is set.
			Assert.Equal(all, StageStatus.Current.occuredEventIds);
			var shop = room.GetComponentInChildren<InstantHpShop>();
			Assert.True(shop.gameObject.activeSelf);
			var status = PlayerStatus.Current;
			status.GainMoney(20);
			// Buying the 10-money offer with 20 money leaves 10 money and gives 2 instant hp.
			// Afterwards none of the three offers is active.
			var two = room.GetComponentsInChildren<DropInstantHp>().Single(i => i.ShopItem.Price == 10);
			two.Execute();
			Assert.Equal(2, status.InstantHp);
			Assert.Equal(10, status.Money);
			Assert.DoesNotContain(room.GetComponentsInChildren<DropInstantHp>(), i => i.gameObject.activeSelf);
			NoErrors();
		}

		// ---- job 17: gun and skill pools ----

		[Fact]
		public void Job17_RunStartDrawsGunAndSkillPoolsWithoutOwnedOrEventItems()
		{
			StartRun();
			NoErrors();

			var guns = new List<GunIds>();
			// Draws until the pool returns None. That happens only once the pool is empty, so the
			// count is the pool's size.
			for (var id = GunLoader.GetRandomGunId(); id != GunIds.None; id = GunLoader.GetRandomGunId()) guns.Add(id);
			var all = AssetManager.Get<GunScriptableObject>("GunScriptableObject").gunData;
			// The pool holds every gun that is not an event gun and not the Handgun, each exactly
			// once.
			Assert.Equal(all.Count(g => !g.isEvent && g.id != GunIds.Handgun), guns.Count);
			Assert.DoesNotContain(GunIds.Handgun, guns);
			Assert.Equal(guns.Count, guns.Distinct().Count());
		}

		// ---- rules the jobs rest on ----

		[Fact]
		public void Rules_LotteryHitsAndWeightedDrawsWithoutReplacement()
		{
			Assert.False(Utils.Lottery(0));
			Assert.False(Utils.Lottery(-5));
			Assert.True(Utils.Lottery(100));
			Assert.True(Utils.Lottery1000(1000));

			// The weights total 10 and 5 draws are asked for, but only indices 0, 2 and 4 have
			// weight, so just 3 come back. The array is zeroed in place as each index is drawn.
			var weights = new[] { 3, 0, 5, 0, 2 };
			var drawn = Utils.Lottery(weights, 10, 5);
			Assert.Equal(new[] { 0, 2, 4 }, drawn.OrderBy(i => i));
			Assert.All(weights, w => Assert.Equal(0, w));
			// With equal weights and one draw, exactly one index is returned.
			Assert.Single(Utils.Lottery(new[] { 1, 1, 1 }, 3, 1));
		}

		[Fact]
		public void Rules_ShopPricesDiscountAndCanBuyOrder()
		{
			StartRun();
			var status = PlayerStatus.Current;
			status.ShopDiscount = 30;
			// A 1-hp offer at 25. With 30% discount enabled, 25 × 0.7 = 17.5 gives the 18 expected
			// below.
			var hp = new ShopData(1, 25);
			Assert.Equal(25, hp.Price);
			hp.enableDiscount = true;
			Assert.Equal(18, hp.Price);
			var gun = new ShopData(GunIds.Magnum);
			// A gun's price comes from Consts.gunRarePrices, indexed by the gun's rarity.
			Assert.Equal(Consts.gunRarePrices[GunLoader.GetGun(GunIds.Magnum).rare], gun.Price);

			// With no money the result is NoMoney, with 50 money Enough, and after HpDamage(-1)
			// Can. The checks are ordered to hit each result.
			Assert.Equal(CanBuyTypes.NoMoney, hp.CanBuy());
			status.GainMoney(50);
			Assert.Equal(CanBuyTypes.Enough, hp.CanBuy());
			status.HpDamage(-1);
			Assert.Equal(CanBuyTypes.Can, hp.CanBuy());
			var customize = new ShopData(SkillIds.GunCustomize);
			// After the Handgun is removed, GunCustomize also gives Enough.
			status.RemoveGun(GunIds.Handgun);
			Assert.Equal(CanBuyTypes.Enough, customize.CanBuy());
		}

		[Fact]
		public void Rules_SkillPoolExcludesOwnedEventOnlyChallengeAndArenaSkills()
		{
			// KnifeOnly empties the gun pool, as the last assert checks.
			StartRun(challenge: Challenges.KnifeOnly);
			var settings = AssetManager.Get<SkillScriptableObject>("SkillScriptableObject").settings;
			settings.First(x => x.id == SkillIds.Bitkun).eventOnly = true;
			settings.First(x => x.id == SkillIds.GunPowerUp).gunSkill = true;
			PlayerStatus.Current.OwnSkills.Add(SkillIds.Critical);
			StageStatus.Current.stageProgress = 2;
			// The table edits, the owned Critical and stage 2 take effect only when the pools are
			// redrawn here.
			PlayingManager.Inst.ResetRandoms();
			var drawn = new List<SkillIds>();
			for (var id = SkillLoader.GetDropOrRandomEventSkillId(); id != SkillIds.None; id = SkillLoader.GetDropOrRandomEventSkillId()) drawn.Add(id);
			// Four skills are left out: Critical (owned), Bitkun (event only), GunPowerUp (gun
			// skill under KnifeOnly) and HpRecoveryBeforeBoss at stage 2.
			Assert.Equal(settings.Length - 4, drawn.Count);
			Assert.DoesNotContain(SkillIds.Critical, drawn);
			Assert.DoesNotContain(SkillIds.Bitkun, drawn);
			Assert.DoesNotContain(SkillIds.GunPowerUp, drawn);
			Assert.DoesNotContain(SkillIds.HpRecoveryBeforeBoss, drawn);
			Assert.Equal(GunIds.None, GunLoader.GetRandomGunId());
		}

		[Fact]
		public void Rules_ShopSlotsTakeTheirRarityBandAndLeaveThePool()
		{
			StartRun();
			var guns = GunLoader.GetShopItems();
			// The three shop guns come from the rarity bands 0-3, 4-6 and 6-9, in slot order.
			Assert.InRange(GunLoader.GetGun(guns[0]).rare, 0, 3);
			Assert.InRange(GunLoader.GetGun(guns[1]).rare, 4, 6);
			Assert.InRange(GunLoader.GetGun(guns[2]).rare, 6, 9);
			var skills = SkillLoader.GetShopItems();
			Assert.InRange(SkillLoader.GetSkillSetting(skills[0]).rare, 0, 3);
			Assert.InRange(SkillLoader.GetSkillSetting(skills[2]).rare, 6, 9);
			var rest = new List<GunIds>();
			for (var id = GunLoader.GetRandomGunId(); id != GunIds.None; id = GunLoader.GetRandomGunId()) rest.Add(id);
			// Shop picks leave the pool, so the random draws never repeat them.
			Assert.Empty(rest.Intersect(guns));
			// With the pool drained, a search over the whole 0-9 range finds nothing.
			Assert.Equal(GunIds.None, GunLoader.GetByRare(0, 9));
		}

		[Fact]
		public void Rules_RandomEventsByLevelMoneyAndHistory()
		{
			StartRun();
			// BetAllMoney is allowed on levels 1-3. The checks below show it also needs at least
			// 10 money: 10 passes and 9 fails.
			var bet = new RandomEvent { id = RandomEventIds.BetAllMoney, levelMin = 1, levelMax = 3 };
			StageStatus.Current.stageProgress = 4;
			PlayerStatus.Current.GainMoney(10);
			Assert.False(RandomEventLoader.IsConditionOK(bet));
			StageStatus.Current.stageProgress = 3;
			Assert.True(RandomEventLoader.IsConditionOK(bet));
			PlayerStatus.Current.GainMoney(-1);
			Assert.False(RandomEventLoader.IsConditionOK(bet));
			StageStatus.Current.stageProgress = 2;
			// A Trial capped at level 5 still fails at stage 2.
			Assert.False(RandomEventLoader.IsConditionOK(new RandomEvent { id = RandomEventIds.Trial, levelMax = 5 }));

			StageStatus.Current.occuredEventIds = Enum.GetValues(typeof(RandomEventIds)).Cast<RandomEventIds>().Aggregate((a, b) => a | b);
			// With every event marked as occurred, GetRandom returns null.
			Assert.Null(RandomEventLoader.GetRandom());
		}

		[Fact]
		public void Rules_BattleRoomEasyAndReduceCountsAndItemRoomChests()
		{
			StartRun(Difficulty.Easy);
			StageStatus.Current.enemyReduceCount = 1;
			// On Easy with a pending reduce, enemyCount 3 spawns a single enemy. A Skill-type room
			// leaves a Skill chest once cleared.
			var room = MakeRoom<BattleRoom>(RoomType.Skill, r => Set(r, "enemyCount", 3));
			room.EnterCenter();
			Step(2);
			Assert.Single(room.GetEnemies(false));
			Assert.Equal(0, StageStatus.Current.enemyReduceCount);
			room.GetEnemies(false)[0].Kill();
			Step(40);
			Assert.True(room.IsExistNotOpenedTreasure);
			Assert.Equal(TreasureType.Skill, room.ExistTreasureType);

			// On Easy, an enemyCount of 1 spawns no enemy at all.
			var empty = MakeRoom<BattleRoom>(RoomType.Battle, r => Set(r, "enemyCount", 1));
			empty.EnterCenter();
			Step(40);
			Assert.Empty(empty.GetEnemies(false));
			NoErrors();
		}

		[Fact]
		public void Rules_LuckUpGivesABonusChestOnTheClearThatEndsIt()
		{
			StartRun();
			var room = MakeRoom<StageRoom>(RoomType.Battle);
			StageStatus.Current.luckUpCount = 2;
			// With full hp, the clear gives no bonus chest.
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.BattleRoomEnd));
			Assert.False(room.IsExistNotOpenedTreasure);
			PlayerStatus.Current.HpDamage(-1);
			// Missing hp turns the bonus into an Hp2 chest. The expected count afterwards is 0.
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.BattleRoomEnd));
			Assert.Equal(0, StageStatus.Current.luckUpCount);
			Assert.Equal(TreasureType.Hp2, room.ExistTreasureType);

			StageStatus.Current.luckUpCount = 1;
			// Full hp again with one luck left, and the bonus is a Gun chest.
			PlayerStatus.Current.HpRecovery(5);
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.BattleRoomEnd));
			Assert.Equal(TreasureType.Gun, room.ExistTreasureType);
		}
	}
}
