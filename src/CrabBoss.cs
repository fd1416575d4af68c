/*
 * Drives a boss enemy through attack states. Awake builds the list of four attack states and makes
 * this object the attack reaction of its three gun triggers. Each state's Enter coroutine plays
 * Spine animations, waits on a trigger's shot and calls NextFsm to go on. Every frame, Update aims
 * both gun transforms at the player, keeps them inside an angle limit around straight down and
 * moves the head pointer. OnDamage switches to Anger once HP falls to a set fraction; Anger clears
 * running attacks and leads into DoubleGun, while Spine events reach OnEvent to spawn mini crabs
 * and play jump effects.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using PathologicalGames;
using DG.Tweening;

namespace Alvimex
{
	public class CrabBoss : Boss, IAttackReaction
	{
		[Header("Crab")]
		[SerializeField]
		EffectDefine initEffect = default;

		/// <summary>
		/// Fraction of maxHp at or below which OnDamage enters Anger; with 0.5 and maxHp 1000, the
		/// switch comes once Hp is 500 or less.
		/// </summary>
		[SerializeField]
		float angerHpRate = default;
		[SerializeField]
		AudioClip jumpClip = default;
		[SerializeField]
		EffectDefine jumpLandEffect = default;
		[SerializeField]
		Transform[] jumpLandPoints = default;

		[Header("CharaHead")]
		[SerializeField]
		float headDirMultiX = default;
		[SerializeField]
		float headDirMultiY = default;
		[SerializeField]
		Transform headDir = default;
		[SerializeField]
		Transform headCenter = default;
		/// <summary>
		/// May be left null; PlayLastExplosion only activates it when set.
		/// </summary>
		[SerializeField]
		Transform dropChara = default;

		[Header("Bubble")]
		[SerializeField]
		protected EnemyNormalProbabilityTrigger bubbleGunTrigger = default;
		[SerializeField]
		WaitPair bubbleWait = default;

		[Header("MachineGun")]
		[SerializeField]
		protected EnemyMultiGunTrigger machineGunTrigger = default;
		[SerializeField]
		protected Transform[] machineGunPoints = default;
		[SerializeField]
		protected Transform shellPrefab = default;
		[SerializeField]
		protected Transform shellPoint = default;
		[SerializeField]
		protected Transform machineGunBone = default;
		[SerializeField]
		protected BoneOverrideAlphaFader machineGunAim = default;
		[SerializeField]
		protected WaitPair machineGunWait = default;
		[SerializeField]
		protected float machineGunAngleLimit = default;
		/// <summary>
		/// Turn speed passed to AimToPlayer for both guns; it is not shown in the inspector.
		/// </summary>
		protected float aimSpeed = 5;
		[SerializeField]
		protected bool isAimPredict = default;

		[Header("Nway")]
		[SerializeField]
		protected EnemyMultiGunTrigger nWayGunTrigger = default;
		/// <summary>
		/// When false, Update stops steering the n-way gun, but its angle clamp still runs.
		/// </summary>
		protected bool isNwayGunAimOn = true;
		[SerializeField]
		protected BoneOverrideAlphaFader nWayGunAim = default;
		[SerializeField]
		Transform nWayGunBone = default;
		[SerializeField]
		protected WaitPair nwayGunWait = default;
		[SerializeField]
		protected float nwayGunAngleLimit = default;
		[SerializeField]
		protected LightEffect nwayGunLight = default;

		[SerializeField, Header("MiniCrab")]
		Transform miniCrabPrefab = default;
		[SerializeField]
		Transform[] gatePoints = default;
		/// <summary>
		/// 0 is the right gate and 1 the left; the same value picks the animation suffix in
		/// MiniCrab_Enter and the gatePoints entry in GateOpen.
		/// </summary>
		protected int gateIndex = default;
		[SerializeField]
		WaitPair miniCrabWait = default;

		[SerializeField, Header("DoubleGun")]
		protected WaitPair doubleGunWait = default;

		/// <summary>
		/// Index into machineGunPoints of the barrel that fires next; reset to 0 before each burst
		/// and advanced per shot in OnAttack.
		/// </summary>
		protected int machineGunIndex;
		/// <summary>
		/// Set only in Anger_Enter, so OnDamage enters Anger at most once.
		/// </summary>
		protected bool isAnger;

		protected CrabMove crabMove;

		protected override void Awake()
		{
			base.Awake();
			this.crabMove = GetComponent<CrabMove>();
			// States NextFsm can draw from; Anger and DoubleGun are entered through explicit
			// ChangeState calls in this class instead.
			this.states = new EnemyStates[]{
				EnemyStates.MachineGun,
				EnemyStates.NWayGun,
				EnemyStates.Bubble,
				EnemyStates.MiniCrab,
			};
			// A new list copied from states, so changes to it leave the array unchanged.
			this.nextStateList = new List<EnemyStates>(this.states);

			// Registering this object makes the triggers report shots to OnAttack and OnAttackEnd,
			// which play firing animations and rotate the machine-gun barrels.
			this.machineGunTrigger.attackReaction = this;
			this.nWayGunTrigger.attackReaction = this;
			this.bubbleGunTrigger.attackReaction = this;

			// Spine events from the skeleton reach OnEvent, which handles gate openings, the intro
			// effect and the jump sound and effects.
			this.skAnim.AnimationState.Event += this.OnEvent;
		}

		protected virtual IEnumerator Init_Enter()
		{
			this.skAnim.AnimationState.SetAnimation(0, "Idle", true);
			if (!this.IsSkipInit())
			{
				// Waits for the camera move before the Init animation; the fixed 1.5 second wait
				// then covers Init before returning to Idle.
				yield return new WaitForSeconds(this.GetInitCameraMoveDelay());
				this.skAnim.AnimationState.SetAnimation(0, "Init", false);
				yield return new WaitForSeconds(1.5f);
				this.skAnim.AnimationState.SetAnimation(0, "Idle", true);
			}
			this.crabMove.ToggleMove(true);
			this.IsDisabledEnemyMark = false;

			// Repeat mode replays one configured state in a loop instead of drawing from the state
			// list.
			if (this.isRepeatState)
			{
				this.fsm.ChangeState(EnemyStates.Repeat);
			}
			else
			{
				this.NextFsm();
			}
		}

		protected override void Update()
		{
			base.Update();

			if (this.IsDead())
			{
				return;
			}

			this.AimToPlayer(this.machineGunAim.transform, this.machineGunBone.transform, this.machineGunBone.transform, this.machineGunTrigger, this.isAimPredict, this.aimSpeed);
			if (this.isNwayGunAimOn)
			{
				this.AimToPlayer(this.nWayGunAim.transform, this.nWayGunBone.transform, this.nWayGunBone.transform, this.nWayGunTrigger, false, this.aimSpeed);
			}

			// SignedAngle around z is measured from the aim direction to straight down. With a
			// limit of 30, an aim at -45 is reset to exactly -30 on the same side, so the gun
			// never leaves that cone.
			var angle = Vector3.SignedAngle(this.machineGunAim.transform.right, Vector3.down, Vector3.forward);
			if (angle < -this.machineGunAngleLimit)
			{
				this.machineGunAim.transform.right = Quaternion.Euler(0, 0, this.machineGunAngleLimit) * Vector3.down;
			}
			else if (angle > this.machineGunAngleLimit)
			{
				this.machineGunAim.transform.right = Quaternion.Euler(0, 0, -this.machineGunAngleLimit) * Vector3.down;
			}

			// Same clamp for the n-way gun; it runs even while isNwayGunAimOn is false.
			angle = Vector3.SignedAngle(this.nWayGunAim.transform.right, Vector3.down, Vector3.forward);
			if (angle < -this.nwayGunAngleLimit)
			{
				this.nWayGunAim.transform.right = Quaternion.Euler(0, 0, this.nwayGunAngleLimit) * Vector3.down;
			}
			else if (angle > this.nwayGunAngleLimit)
			{
				this.nWayGunAim.transform.right = Quaternion.Euler(0, 0, -this.nwayGunAngleLimit) * Vector3.down;
			}

			this.SetEyeDirToPlayer();
		}

		/// <summary>
		/// Works in screen space, so the pointer follows the player as the camera shows them. The
		/// normalized direction is turned a quarter turn (x from dir.y, y from -dir.x) and scaled
		/// per axis; a player directly right at equal depth gives dir (1,0,0) and a localPosition
		/// of (0, -headDirMultiY, 0).
		/// </summary>
		void SetEyeDirToPlayer()
		{
			var cameraManager = SingletonMonoBehaviour<CameraManager>.Inst;
			var cam = cameraManager.Camera;
			var charaScreenPos = cam.WorldToScreenPoint(this.headCenter.position);
			var playerScreenPos = cam.WorldToScreenPoint(this.player.center.position);
			var dir = (playerScreenPos - charaScreenPos).normalized;
			this.headDir.transform.localPosition = new Vector3(dir.y * this.headDirMultiX, -dir.x * this.headDirMultiY, 0);
		}

		/// <summary>
		/// Lights three barrel emission tracks, then fires three bursts. Before each burst it
		/// switches one light off in the order R3, R2, R1, so the lights still on count the bursts
		/// left.
		/// </summary>
		protected virtual IEnumerator MachineGun_Enter()
		{
			this.machineGunAim.FadeIn();
			this.skAnim.AnimationState.SetAnimation(SkinnIndexs.Effect0, "EmissionOnGun_R1", false);
			this.skAnim.AnimationState.SetAnimation(SkinnIndexs.Effect1, "EmissionOnGun_R2", false);
			this.skAnim.AnimationState.SetAnimation(SkinnIndexs.Effect2, "EmissionOnGun_R3", false);
			yield return this.machineGunWait.DelayWait;
			// Reset so the first shot plays Fire_R1 and the barrel sequence starts at the first
			// point.
			this.machineGunIndex = 0;
			for (int i = 0; i < 3; i++)
			{
				if (i == 0)
				{
					this.skAnim.AnimationState.SetAnimation(SkinnIndexs.Effect2, "EmissionOffGun_R3", false);
				}
				else if (i == 1)
				{
					this.skAnim.AnimationState.SetAnimation(SkinnIndexs.Effect1, "EmissionOffGun_R2", false);
				}
				else
				{
					this.skAnim.AnimationState.SetAnimation(SkinnIndexs.Effect0, "EmissionOffGun_R1", false);
				}
				// Waits for the whole burst; OnAttack runs for each shot during it.
				yield return this.machineGunTrigger.StartShot();
			}
			this.machineGunAim.FadeOut();
			yield return this.machineGunWait.CooldownWait;
			this.NextFsm();
		}

		/// <summary>
		/// Called for each machine-gun shot from OnAttack; spawns a pooled shell at shellPoint and
		/// sends it left.
		/// </summary>
		protected void SpawnShell()
		{
			var shell = Pool.Effects.Spawn(this.shellPrefab, this.shellPoint.position, Quaternion.identity).GetComponent<Shell>();
			shell.SetDir(Vector3.left);
		}

		protected virtual IEnumerator NWayGun_Enter()
		{
			this.nWayGunAim.FadeIn();
			this.skAnim.AnimationState.SetAnimation(SkinnIndexs.Effect3, "EmissionOnGun_L", false);
			// OnAttackEnd switches this gun's emission back off once its shot ends.
			this.nwayGunLight.ManualStart(1);
			yield return this.nwayGunWait.DelayWait;
			yield return this.nWayGunTrigger.StartShot();
			this.nWayGunAim.FadeOut();
			yield return this.nwayGunWait.CooldownWait;
			this.NextFsm();
		}

		/// <summary>
		/// Stops movement and waits until CrabMove is in Stop, so the crab is standing still when
		/// the bubble animations take over track 0. It then shoots and turns movement back on.
		/// </summary>
		protected virtual IEnumerator Bubble_Enter()
		{
			this.crabMove.ToggleMove(false);
			// A walk already in progress finishes its step and stop animation before this wait
			// ends.
			yield return new WaitUntil(() => this.crabMove.IsStop());
			yield return this.bubbleWait.DelayWait;
			var t = this.skAnim.AnimationState.SetAnimation(0, "BubbleReady", false);
			// The looping Bubble animation starts only after BubbleReady has completed.
			yield return new WaitUntil(() => t.IsComplete);
			this.skAnim.AnimationState.SetAnimation(0, "Bubble", true);
			yield return this.bubbleGunTrigger.StartShot();
			this.skAnim.AnimationState.SetAnimation(0, "Idle", true);
			yield return this.bubbleWait.CooldownWait;
			this.crabMove.ToggleMove(true);
			this.NextFsm();
		}

		protected virtual IEnumerator MiniCrab_Enter()
		{
			yield return this.miniCrabWait.DelayWait;
			// Random.Range with ints excludes the upper bound, so this gives 0 or 1 with equal
			// chance.
			this.gateIndex = UnityEngine.Random.Range(0, 2) == 0 ? 0 : 1;
			// Nothing spawns here; the animation's GateOpen_R or GateOpen_L event calls GateOpen
			// through OnEvent.
			this.skAnim.AnimationState.SetAnimation(1, "MiniCrabOpenClose_" + (this.gateIndex == 0 ? "R" : "L"), false);
			yield return this.miniCrabWait.CooldownWait;
			this.NextFsm();
		}

		/// <summary>
		/// Spawns a pooled mini crab at the gate point under the boss's parent, sets IsJumpPosLeft
		/// true for gate 0, initialises it and adds it to the room's enemies.
		/// </summary>
		protected virtual void GateOpen(int gateIndex)
		{
			var miniCrab = Pool.Enemy.Spawn(this.miniCrabPrefab, this.gatePoints[gateIndex].position, Quaternion.identity, this.transform.parent).GetComponent<MiniCrab>();
			miniCrab.IsJumpPosLeft = gateIndex == 0;
			miniCrab.Init();
			this.room.Enemies.Add(miniCrab);
		}

		/// <summary>
		/// Cancels whatever is running and marks anger. After the Anger animation it opens both
		/// gates on tracks 1 and 2, so both gate events spawn a mini crab, then goes straight to
		/// DoubleGun.
		/// </summary>
		protected virtual IEnumerator Anger_Enter()
		{
			this.crabMove.ToggleMove(false);
			this.AllClear();
			this.isAnger = true;
			var t = this.skAnim.AnimationState.SetAnimation(0, "Anger", false);
			yield return new WaitUntil(() => t.IsComplete);
			this.skAnim.AnimationState.SetAnimation(1, "MiniCrabOpenClose_R", false);
			this.skAnim.AnimationState.SetAnimation(2, "MiniCrabOpenClose_L", false);
			this.fsm.ChangeState(EnemyStates.DoubleGun);
		}

		/// <summary>
		/// Combined attack: three machine-gun bursts as in MachineGun_Enter, with the n-way gun
		/// firing after the first and third bursts and relighting after the second, then one bubble
		/// volley.
		/// </summary>
		protected virtual IEnumerator DoubleGun_Enter()
		{
			this.machineGunAim.FadeIn();
			this.nWayGunAim.FadeIn();
			this.skAnim.AnimationState.SetAnimation(0, "Idle", true);
			this.skAnim.AnimationState.SetAnimation(SkinnIndexs.Effect0, "EmissionOnGun_R1", false);
			this.skAnim.AnimationState.SetAnimation(SkinnIndexs.Effect1, "EmissionOnGun_R2", false);
			this.skAnim.AnimationState.SetAnimation(SkinnIndexs.Effect2, "EmissionOnGun_R3", false);
			this.skAnim.AnimationState.SetAnimation(SkinnIndexs.Effect3, "EmissionOnGun_L", false);
			this.nwayGunLight.ManualStart(1);
			yield return this.doubleGunWait.DelayWait;
			this.machineGunIndex = 0;
			for (int i = 0; i < 3; i++)
			{
				if (i == 0)
				{
					this.skAnim.AnimationState.SetAnimation(SkinnIndexs.Effect2, "EmissionOffGun_R3", false);
				}
				else if (i == 1)
				{
					this.skAnim.AnimationState.SetAnimation(SkinnIndexs.Effect1, "EmissionOffGun_R2", false);
				}
				else
				{
					this.skAnim.AnimationState.SetAnimation(SkinnIndexs.Effect0, "EmissionOffGun_R1", false);
				}
				yield return this.machineGunTrigger.StartShot();
				if (i == 0 || i == 2)
				{
					this.nWayGunTrigger.StartShot();
				}
				else if (i == 1)
				{
					this.nwayGunLight.ManualStart(1);
					this.skAnim.AnimationState.SetAnimation(SkinnIndexs.Effect3, "EmissionOnGun_L", false);
				}
			}
			this.machineGunAim.FadeOut();
			this.nWayGunAim.FadeOut();
			this.skAnim.AnimationState.SetAnimation(0, "Bubble", true);
			yield return this.bubbleGunTrigger.StartShot();
			this.skAnim.AnimationState.SetAnimation(0, "Idle", true);
			yield return this.doubleGunWait.CooldownWait;
			this.crabMove.ToggleMove(true);
			this.NextFsm();
		}

		/// <summary>
		/// Shared by Anger_Enter and Dead_Enter: halts movement, fades both aims, hides the n-way
		/// light, empties the left gun's emission track and cancels all three triggers.
		/// </summary>
		protected virtual void AllClear()
		{
			this.crabMove.ForceStop();
			this.machineGunAim.FadeOut();
			this.nWayGunAim.FadeOut();
			this.nwayGunLight.gameObject.SetActive(false);
			this.SetEmptyAnimations(SkinnIndexs.Effect3);
			this.bubbleGunTrigger.CancelShooting();
			this.machineGunTrigger.CancelShooting();
			this.nWayGunTrigger.CancelShooting();
		}

		protected override void OnDamage(HitInfo hitInfo, int damage)
		{
			base.OnDamage(hitInfo, damage);
			// With angerHpRate 0.3 and maxHp 1000, the first hit that leaves Hp at 300 or less
			// switches to Anger, and isAnger blocks any later switch.
			if (!this.isAnger && this.Hp <= this.maxHp * this.angerHpRate)
			{
				this.fsm.ChangeState(EnemyStates.Anger);
			}
		}

		/// <summary>
		/// Recentres the head pointer, stops all attacks, moves CrabMove into Dead and hides both
		/// aim objects.
		/// </summary>
		protected virtual void Dead_Enter()
		{
			this.headDir.transform.localPosition = Vector3.zero;
			this.AllClear();
			this.crabMove.OnDead();
			this.nWayGunAim.gameObject.SetActive(false);
			this.machineGunAim.gameObject.SetActive(false);
		}

		public override void PlayLastExplosion()
		{
			base.PlayLastExplosion();
			if (this.dropChara != null)
			{
				this.dropChara.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Called for each shot. For the machine gun, it plays the Fire_R animation for the barrel
		/// that just fired, then moves the index on modulo the barrel count and updates the shot
		/// point. With three points the order runs 0, 1, 2, 0.
		/// </summary>
		public virtual void OnAttack(EnemyGunTrigger trigger)
		{
			if (trigger == this.machineGunTrigger)
			{
				this.skAnim.AnimationState.SetAnimation(1, "Fire_R" + (this.machineGunIndex + 1).ToString(), false);
				this.machineGunIndex = (this.machineGunIndex + 1) % this.machineGunPoints.Length;
				this.machineGunTrigger.shotPoint = this.machineGunPoints[this.machineGunIndex];
				this.skAnim.AnimationState.SetAnimation(SkinnIndexs.Effect4, "AmmoBelt", false);
				this.SpawnShell();
			}
			else if (trigger == this.nWayGunTrigger)
			{
				this.skAnim.AnimationState.SetAnimation(1, "Fire_L", false);
			}
		}

		/// <summary>
		/// Turns the n-way emission off after its shot; DoubleGun_Enter turns it back on between
		/// bursts.
		/// </summary>
		public virtual void OnAttackEnd(EnemyGunTrigger trigger)
		{
			if (trigger == this.nWayGunTrigger)
			{
				this.skAnim.AnimationState.SetAnimation(SkinnIndexs.Effect3, "EmissionOffGun_L", false);
			}
		}

		/// <summary>
		/// Dispatches Spine events by name; names that are not listed here are ignored.
		/// </summary>
		protected virtual void OnEvent(TrackEntry trackEntry, Spine.Event e)
		{
			if (e.Data.Name == "GateOpen_R")
			{
				this.GateOpen(0);
			}
			else if (e.Data.Name == "GateOpen_L")
			{
				this.GateOpen(1);
			}
			else if (e.Data.Name == "InitEffect")
			{
				this.initEffect.Play();
			}
			else if (e.Data.Name == "Jump")
			{
				SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(this.jumpClip);
			}
			else if (e.Data.Name == "JumpLand")
			{
				// The landing effect plays at both points but is audible only at the first; IsMute
				// stays true afterwards.
				this.jumpLandEffect.IsMute = false;
				this.jumpLandEffect.Play(this.jumpLandPoints[0].position, Vector3.forward);
				this.jumpLandEffect.IsMute = true;
				this.jumpLandEffect.Play(this.jumpLandPoints[1].position, Vector3.forward);
			}
		}

		/// <summary>
		/// Waits repeatDelay, then re-enters the configured repeatState instead of calling NextFsm.
		/// </summary>
		protected virtual IEnumerator Repeat_Enter()
		{
			yield return new WaitForSeconds(this.repeatDelay);
			this.fsm.ChangeState(this.repeatState);
		}
	}
}
