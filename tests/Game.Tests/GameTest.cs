using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Alvimex;
using Cinemachine;
using Spine.Unity;
using Spine.Unity.Examples;
using DG.Tweening;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using Xunit;
using static Host.Scenes;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Base of the tests: a fresh engine state for each test (no assets, scenes, listeners or
	/// loader tables left by an earlier test, chance seeded), the save in a folder of the tests'
	/// own, the shared content tables, and the Title scene booted as the start does it.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "alvimex-tests-" + Environment.ProcessId);
		protected readonly List<string> Errors = new List<string>();
		const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Type[] Loaders = { typeof(GunLoader), typeof(SkillLoader), typeof(RandomEventLoader) };

		static GameTest()
		{
			Directory.CreateDirectory(DataPath);
			Application.persistentDataPath = DataPath;
			// The save is made once per process, when SaveManager is first reached; the platform
			// check in its path needs an AchievementManager in the scene.
			new GameObject("Achievements").AddComponent<AchievementManager>();
			SaveManager.Inst.Global.initialized = true;
			// The loaders' static constructors run once per process: run them here on the shared
			// tables so they never fail for a test that reaches them first; Boot re-runs them.
			RegisterContent();
			AssetManager.Load<GunScriptableObject>("GunScriptableObject");
			AssetManager.Load<SkillScriptableObject>("SkillScriptableObject");
			AssetManager.Load<RandomEventScriptableObject>("RandomEventScriptableObject");
			foreach (var t in Loaders) System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			FrameDriver.Reset();
		}

		protected GameTest()
		{
			FrameDriver.Reset();
			DOTween.KillAll();
			InputSystem.Reset();
			UnityEngine.Random.InitState(1);
			// What an earlier test loaded, registered or listened to is forgotten, as in a fresh run.
			Clear(typeof(AssetManager), "requests");
			Clear(typeof(Resources), "registry");
			Clear(typeof(Resources), "placeholders");
			Clear(typeof(SceneManager), "builders");
			Clear(typeof(KdSubject), "subscribersList");
			Host.Scenes.Register();
			RegisterContent();
			Debug.Logged += OnLogged;
		}

		static void Clear(Type type, string field) => ((IDictionary)type.GetField(field, Statics).GetValue(null)).Clear();

		void OnLogged(LogType type, string message)
		{
			if (type == LogType.Exception || type == LogType.Error) Errors.Add(message);
		}

		public virtual void Dispose()
		{
			Debug.Logged -= OnLogged;
			FrameDriver.Reset();
			DOTween.KillAll();
		}

		// ---- content: one set of tables every test runs on (the project ships none) ----

		/// <summary>
		/// Hands the engine the gun, skill, random-event and effect tables: every id once, rarity
		/// cycling 0-9, PinchGun/FullHpGun as event guns, every event at levels 0-5, every effect
		/// a prefab. New objects each test, so a test may change entries freely.
		/// </summary>
		static void RegisterContent()
		{
			var guns = ScriptableObject.CreateInstance<GunScriptableObject>();
			guns.gunData = Ids<GunIds>().Select((id, i) => new GunData { id = id, rare = i % 10, ammo = 10, damage = 1, cooldown = 0.1f, isEvent = id == GunIds.PinchGun || id == GunIds.FullHpGun }).ToArray();
			Resources.Register("GunScriptableObject", guns);
			var skills = ScriptableObject.CreateInstance<SkillScriptableObject>();
			skills.settings = Ids<SkillIds>().Select((id, i) => new SkillSetting { id = id, rare = i % 10, fVal1 = 1, fVal2 = 0.1f }).ToArray();
			Resources.Register("SkillScriptableObject", skills);
			var events = ScriptableObject.CreateInstance<RandomEventScriptableObject>();
			events.events = Ids<RandomEventIds>().Select(id => new RandomEvent { id = id, levelMin = 0, levelMax = 5 }).ToArray();
			Resources.Register("RandomEventScriptableObject", events);
			var effects = ScriptableObject.CreateInstance<EffectScriptableObject>();
			effects.itemEffects = Enumerable.Range(0, 5).Select(i => Resources.CreatePrefab("ItemEffect" + i)).ToArray();
			Resources.Register("EffectScriptableObject", Filled(effects));
		}

		static IEnumerable<T> Ids<T>() where T : Enum => Enum.GetValues(typeof(T)).Cast<T>().Where(id => Convert.ToInt32(id) != 0);

		/// <summary>Fills unset EffectDefine, array, hit-effect and (on assets) GameObject fields the way the inspector would.</summary>
		protected static T Filled<T>(T target) where T : class
		{
			foreach (var f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (f.GetValue(target) != null) continue;
				if (f.FieldType == typeof(EffectDefine)) f.SetValue(target, new EffectDefine { effect = Resources.CreatePrefab(f.Name) });
				else if (f.FieldType.IsArray) f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (f.FieldType == typeof(HitEffectSet)) f.SetValue(target, new HitEffectSet { normalEffect = new EffectDefine(), platformEffect = new EffectDefine(), brakeEffect = new EffectDefine() });
				else if (f.FieldType == typeof(GameObject) && target is ScriptableObject) f.SetValue(target, Resources.CreatePrefab(f.Name));
			}
			return target;
		}

		/// <summary>Hands the engine an asset for a key the game loads (forgotten when the next test starts).</summary>
		protected static void Asset(string key, UnityEngine.Object asset)
		{
			AssetManager.Unload(key);
			Resources.Register(key, asset);
		}

		/// <summary>
		/// Rebuilds the loaders' static tables from the loaded content tables, as a fresh process
		/// would: clears their fields and calls their static constructors again (TypeInitializer.Invoke
		/// does nothing once a type is initialized, so the call is emitted).
		/// </summary>
		protected static void ResetLoaders()
		{
			foreach (var t in Loaders)
			{
				foreach (var f in t.GetFields(Statics).Where(f => !f.IsLiteral && !f.IsInitOnly)) f.SetValue(null, null);
				var rerun = new System.Reflection.Emit.DynamicMethod("Rerun" + t.Name, null, Type.EmptyTypes, t.Module, true);
				var il = rerun.GetILGenerator();
				il.Emit(System.Reflection.Emit.OpCodes.Call, t.TypeInitializer);
				il.Emit(System.Reflection.Emit.OpCodes.Ret);
				((Action)rerun.CreateDelegate(typeof(Action)))();
			}
		}

		/// <summary>A knife hit from the player's melee area, as its trigger would make it.</summary>
		protected static HitInfo KnifeHit(TargetBase target, int damage, int add = 0, float multi = 1f, bool critical = false)
		{
			var area = Filled(Resources.CreatePrefab("Knife", typeof(Rigidbody), typeof(PlayerMeleeArea)).GetComponent<PlayerMeleeArea>());
			area.baseDamage = damage;
			area.DamageAdd = add;
			area.DamageMulti = multi;
			area.IsCritical = critical;
			area.damageSourceFlag = DamageSourceFlags.Knife;
			return new HitInfo(target.transform.position, Vector3.back, target.mainAttackHitter, area);
		}

		/// <summary>The player prefab: body, Spine model, movement, dash, aim and gun.</summary>
		protected static GameObject WalkingPlayerPrefab()
		{
			var p = Resources.CreatePrefab("Player", typeof(Rigidbody), typeof(CharacterController), typeof(TopDownController3D));
			var model = Child(p, "Model");
			model.AddComponent<MeshRenderer>();
			model.AddComponent<SkeletonAnimation>();
			model.AddComponent<SpineCharacterEffect>();
			var chara = p.AddComponent<KdCharacter>();
			Set(chara, "characterModel", model);
			chara.animParam = model.AddComponent<AnimParam>();
			p.AddComponent<KdCharacterMovement>();
			p.AddComponent<KdCharacterTargetJump>();
			var dash = p.AddComponent<PlayerDash>();
			Set(dash, "dashEffect", new EffectDefine());
			Set(dash, "ghost", model.AddComponent<SkeletonGhost>());
			var aim = p.AddComponent<PlayerAim>();
			aim.aimDirection = Child(model, "AimDir").transform;
			aim.aimArm = Child(model, "AimArm").transform;
			Set(aim, "gun", Child(model, "Gun").transform);
			p.AddComponent<PlayerGun>().gunPoint = Child(model, "GunPoint").transform;
			var player = p.AddComponent<Player>();
			Set(player, "deadEffect", new EffectDefine());
			Set(player, "damageEffect", new EffectDefine());
			player.skAnim = model.GetComponent<SkeletonAnimation>();
			player.cameraTarget = Child(p, "CameraTarget").transform;
			return p;
		}

		/// <summary>The camera rig prefab, as the title holds the rig.</summary>
		protected static GameObject CameraPrefab() => CameraRig(Resources.CreatePrefab("Camera"));

		// ---- running ----

		/// <summary>Loads the Title scene and runs frames until the common assets are loaded.</summary>
		protected void Boot()
		{
			SceneManager.LoadSceneAsync("Title");
			Step(2);
			RunUntil(() => GameManager.Inst.IsCommonAssetLoaded);
			ResetLoaders();
		}

		protected static void Step(int frames = 1, float dt = 1f / 60f)
		{
			for (int i = 0; i < frames; i++) FrameDriver.Step(dt);
		}

		protected static void RunUntil(Func<bool> done, int maxFrames = 600)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return;
				FrameDriver.Step(1f / 60f);
			}
			Assert.True(done(), "condition not reached in " + maxFrames + " frames");
		}

		/// <summary>RunUntil that reports the logged errors when the condition is not reached.</summary>
		protected void Until(Func<bool> done, int maxFrames = 600)
		{
			for (int i = 0; i < maxFrames && !done(); i++) Step();
			Assert.True(done(), "not reached; errors: " + string.Join("\n", Errors.Distinct()));
		}

		protected void NoErrors() => Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors.Distinct()));

		/// <summary>Presses a control for the given frames, then releases it for a frame.</summary>
		protected static void Press(string control, int frames = 1)
		{
			InputState.Set(control, 1f);
			Step(frames);
			InputState.Set(control, 0f);
			Step();
		}
	}
}
