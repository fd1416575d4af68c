/*
 * Drives one enemy on top of TargetBase. Each frame, Update shows any pending summed damage number
 * and advances the damage-number queue. While the enemy is alive it also steers the pathfinder and
 * the facing. It then kills the enemy if it has fallen or left the room, and runs the active
 * state-machine state. A hit runs through CalcDamage, which multiplies base damage by weakness,
 * acid stacks, player damage percent and a melee combo bonus. OnDamage then shows the number, adds
 * to weapon totals and shakes. OnDead locks the state machine in Dead, changes the capsule, runs
 * kill skills and drops rewards, and Revive reverses most of that. Awake must run first because it
 * creates the state machine and caches the player, and player events are heard only between
 * OnEnable and OnDisable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Spine;
using Spine.Unity;
using MyBox;

namespace Alvimex
{
	public class Enemy : TargetBase, IObserver<PlayerEventData>
	{
		protected override void Awake()
		{
			base.Awake();
			// The queue is built from floatingTextPos, so that field must be assigned before
			// Awake. OnDisable null-checks the queue in case Awake has not run.
			damageInfoQueue = new DamageInfoQueue(floatingTextPos);

			if (skAnim != null)
				originalMaterial = skAnim.SkeletonDataAsset.atlasAssets[0].PrimaryMaterial;

			ResetControllerImpactFallOff();
			CharacterMovement = GetComponent<KdCharacterMovement>();
			Pathfinder = GetComponent<KdCharacterPathfinder3D>();
			// The player is read once here, so PlayingManager must already hold it when the enemy
			// awakes.
			player = PlayingManager.Inst.Player;
			fsm = new(this);
			// Lets ChangeState re-enter the state that is already active, as Revive and OnDead may
			// target the current state.
			fsm.reenter = true;
		}

		void ResetControllerImpactFallOff()
		{
			if (Controller != null)
			{
				// Revive calls this too, so a revived enemy gets the same falloff of 20.
				Controller.ImpactFalloff = 20.0f;
			}
		}

		protected virtual void Start()
		{
			// Runs after Awake, so fsm already exists here.
			fsm.ChangeState(EnemyStates.Init);
		}

		protected override void Update()
		{
			base.Update();

			// DamageInfoSum hits are merged until no new hit arrives for 0.05 s, because OnDamage
			// pushes the show time forward. Example: hits at 1.00 and 1.03 appear as one number at
			// 1.08.
			if (sumDamageInfo.val > 0 &&
				Time.time >= sumDamageInfoShowTime)
			{
				FloatingObjectSpanwer.Inst.ShowDamage(floatingTextPos, sumDamageInfo);
				sumDamageInfo.Reset();
			}

			damageInfoQueue.Update();

			if (!IsDead())
			{
				MoveDecision();
				Face();
			}

			// Runs for dead enemies too, so a corpse that falls or drifts out is still handled.
			OutRangeKill();

			// Adds frame time to fsm.tmpTime before the active state's Update runs through the
			// driver.
			fsm.tmpTime += Time.deltaTime;
			fsm.Driver.Update.Invoke();
		}

		protected virtual void OutRangeKill()
		{
			// Falling below y = -1 kills and hides the skeleton whatever enableOutRangeKill says.
			// The return skips the room check.
			if (transform.position.y < -1)
			{
				Kill();
				if (skAnim != null)
					skAnim.gameObject.SetActive(false);
				return;
			}

			// The room check uses a margin of outRangeKillDistance (2) and runs only while
			// enableOutRangeKill is set.
			if (enableOutRangeKill &&
				PlayingManager.Inst.Room
				.IsOutsideRoom(
					transform.position,
					outRangeKillDistance))
			{
				Kill();
				if (skAnim != null)
					skAnim.gameObject.SetActive(false);
			}
		}

		void MoveDecision()
		{
			if (PathFindType == PathFindTypes.None) return;

			if (IsMoveToPlayer)
			{
				if (PathFindType == PathFindTypes.Prediction)
				{
					// Targets where the player will be, from the player's velocity and this
					// enemy's max speed, instead of where the player is now.
					Vector3 prediction = Utils.GetPredictionPosLowCost(
						transform.position,
						player.transform.position,
						player.GetVelocity(),
						CharacterMovement.GetMaxSpeed());

					Pathfinder.SetNewDestination(prediction);
				}
				else
				{
					Pathfinder.SetNewDestination(player.transform.position);
				}
			}
			else
			{
				// When the enemy is not chasing, the pathfinder is stopped every frame, even while
				// PathFindType is not None.
				Pathfinder.Stop();
			}
		}

		protected void Face()
		{
			if (FacingMode == FacingMode.None) return;

			if (FacingMode == FacingMode.Pos)
			{
				FaceToPlayer();
				return;
			}
		
			if (FacingMode == FacingMode.MoveDir)
			{
				var velo = Controller.CurrentDirection;
				// With no horizontal movement the facing is left as it was, so a stopped enemy
				// keeps its last orientation.
				if (velo.x == 0 && velo.z == 0) return;
				Face(Utils.Sign(velo.x), Utils.Sign(velo.z));	
			}
		}

		public void FaceToPlayer()
		{
			var dirX = GetToPlayerDir();
			// Equal z counts as -1, and GetToPlayerDir treats equal x the same way.
			var dirZ = player.transform.position.z > transform.position.z ? 1 : -1;
			Face(dirX, dirZ);
		}

		/// <summary>
		/// Setting ScaleX to x mirrors the skeleton. OnChangeDirX fires only when switching from a
		/// non-zero direction, so the first facing after spawn, when tmpDirX is 0, raises no event.
		/// </summary>
		protected virtual void Face(int x, int z = 0)
		{
			skAnim.skeleton.ScaleX = x;

			if (x != tmpDirX)
			{
				if (tmpDirX != 0)
				{
					OnChangeDirX(x);
				}

				tmpDirX = x;
			}

			// With z of 0, dir4 and tmpDirZ keep their old values.
			if (z == 0) return;

			if (x > 0  && z > 0)
			{
				dir4 = Dir4.NE;
			}
			else if (x > 0 && z < 0)
			{
				dir4 = Dir4.SE;
			}
			else if (x < 0 && z > 0)
			{
				dir4 = Dir4.NW;
			}
			else
			{
				dir4 = Dir4.SW;
			}

			// tmpDirZ starts at 0, so unlike X the first non-zero z does fire OnChangeDirZ.
			if (tmpDirZ != z)
			{
				tmpDirZ = z;
				OnChangeDirZ(z);
			}
		}

		/// <summary>
		/// Empty hook that subclasses override to react when the vertical facing flips.
		/// </summary>
		protected virtual void OnChangeDirZ(int z)
		{

		}

		protected virtual void OnChangeDirX(int x)
		{

		}

		protected override int CalcDamage(HitInfo hitInfo)
		{
			// This enemy can be made immune to ground traps. The hit then deals 0 and none of the
			// bonuses below run.
			if (disabledGroundTrap && HasDamageSourceFlag(DamageSourceFlags.GroundTrap))
			{
				return 0;
			}

			float multi = 1;

			// A hit whose source flags overlap weakFlag doubles the multiplier.
			if ((hitInfo.source.damageSourceFlag & weakFlag)!= 0)
			{
				multi *= 2;
			}

			if (acids != null && acids.Count > 0 &&
				HasDamageSourceFlag(DamageSourceFlags.Knife))
			{
				// Acid gives ×2 plus 0.1 per acid beyond the first, so 3 acids give ×2.2, or ×4.4
				// on a weak hit. The acids are then cleared, so the bonus applies to one knife hit
				// only.
				multi *= 2 + (acids.Count - 1) * 0.1f;
				ClearAcid();
			}

			if (hitInfo.source.IsCritical)
				AssetManager.GetEffects().criticalEffect.Play(center.position, Vector3.forward);

			if (hitInfo.source.IsDamageBlink)
			{
				damageInfo.isBlink = true;
			}

			// At this point multi ≥ 2 can only come from weakness or acid, and such hits blink.
			if (multi >= 2 )
			{
				damageInfo.isBlink = true;
			}

			// Values are in percent. With a base of 100 and a boss skill fVal1 of 20, dmgPer is
			// 120, so multi is ×1.2. Only one of the two skill bonuses can apply to a given enemy.
			int dmgPer = PlayerStatus.Current.DamagePercent;

			if (PlayerStatus.Current.enableNormalEnemyDamageUp && this is not Boss)
			{
				dmgPer += (int)SkillLoader.GetSkillSetting(SkillIds.NormalEnemyDamageUp).fVal1;
			}
			else if (PlayerStatus.Current.enableBossDamageUp && this is Boss)
			{
				dmgPer += (int)SkillLoader.GetSkillSetting(SkillIds.BossDamageUp).fVal1;
			}

			multi *= dmgPer / 100.0f;

			// Applied only when positive, and it is a factor, not an addition: 150 gives ×1.5,
			// while 50 would halve the damage.
			if (player.ExtraDamagePercent > 0)
			{
				multi *= player.ExtraDamagePercent / 100.0f;
			}

			int meleeSequenceDmg = 0;

			if (HasDamageSourceFlag(DamageSourceFlags.Knife) &&
				PlayerStatus.Current.HasSkill(SkillIds.MeleeSequence))
			{
				// The combo resets when its window has expired. The bonus uses the count before
				// the increment, so with fVal1 of 5, consecutive hits add 0, 5 and 10, and each
				// hit extends the window by fVal2 seconds.
				if (meleeSequenceTime <= Time.time)
				{
					meleeSequence = 0;
				}

				var skill = SkillLoader.GetSkillSetting(SkillIds.MeleeSequence);
				meleeSequenceDmg += meleeSequence * (int)skill.fVal1;

				meleeSequenceTime = Time.time + skill.fVal2;
				meleeSequence++;

				// A critical hit doubles only the combo bonus here; any critical scaling of the
				// base damage is left to GetDamage.
				if (hitInfo.source.IsCritical)
				{
					meleeSequenceDmg *= 2;
				}
			}

			// Rounds up. Example: base 10, combo 5 and multi 1.2 give ceil(18.0), which is 18.
			return Utils.CeilToInt((hitInfo.source.GetDamage() + meleeSequenceDmg) * multi);
		}

		protected override void OnDamage(HitInfo hitInfo, int damage)
		{
			base.OnDamage(hitInfo, damage);

			if (CharacterEffect != null)
			{
				CharacterEffect.DamageOrangeFlash();
			}

			// Summed hits share one number. The direction comes from the latest hit's x, and blink
			// stays on once any merged hit was critical.
			if (HasDamageSourceFlag(DamageSourceFlags.DamageInfoSum) 
				&& !disableSumDamageInfo)
			{
				sumDamageInfo.val += damage;
				sumDamageInfoShowTime = Time.time + 0.05f;
				sumDamageInfo.dir = hitInfo.source.GetDirection().x > 0 ? 1 : -1;
				sumDamageInfo.isBlink |= hitInfo.source.IsCritical;
			}
			else
			{
				// damageInfo may already carry isBlink from CalcDamage for this hit, so CalcDamage
				// must run before OnDamage. It is reset after enqueueing so the next hit starts
				// clean.
				damageInfo.val = damage;
				damageInfo.dir = hitInfo.source.GetDirection().x > 0 ? 1 : -1;
				damageInfo.isBlink |= hitInfo.source.IsCritical;
				damageInfoQueue.Enqueue(damageInfo);
				damageInfo.Reset();
			}

			// Only the first matching flag, in the order knife, gun, gear, is counted, and each
			// total is clamped to 0–99999.
			if (!disableTotalDamageAdd)
			{
				if (hitInfo.HasDamageFlag(DamageSourceFlags.Knife))
				{
					PlayerStatus.Current.totalKnifeDamage 
						= Mathf.Clamp(
							PlayerStatus.Current.totalKnifeDamage + damage,
							0,99999);
				}
				else if (hitInfo.HasDamageFlag(DamageSourceFlags.Gun))
				{
					PlayerStatus.Current.totalGunDamage 
						= Mathf.Clamp(
							PlayerStatus.Current.totalGunDamage + damage,
							0, 99999);
				}
				else if (hitInfo.HasDamageFlag(DamageSourceFlags.Gear))
				{
					PlayerStatus.Current.totalGearDamage
						= Mathf.Clamp(
							PlayerStatus.Current.totalGearDamage + damage,
							0, 99999);
				}
			}

			DamageShake(hitInfo.source.hitForce);
		}

		protected override void OnDead()
		{
			// The order matters: the state changes to Dead before isLocked is set, and Revive
			// clears isLocked before its own ChangeState.
			skAnim.gameObject.layer = LayerMasks.defaultLayer;
			fsm.ChangeState(EnemyStates.Dead);
			fsm.isLocked = true;
			ClearAcid();
			DeadDarken();
			SetDeadCapsule();
			PlayDeadEffect();

			CharacterEffect?.ToggleSilhouette(false);
			Character?.ConditionState.ChangeState(KdCharacterConditions.Dead);
			ToggleHitter(false);

			// IsNoHitStop makes the duration 0; otherwise the shared dead hit-stop duration is
			// used.
			TimeManager.Inst.HitStop(GetDeadHitStopDuration());

			ExecuteKillEnemySKill();

			// With noExpMoney set, the kill grants no exp and drops no money, but kill skills and
			// the Dead event still run.
			if (!noExpMoney)
			{
				StageStatus.Current.AddExp();

				DropItemSpawner.Inst.DropMoneyOnKillEnemy(
					transform.position,
					LastHitInfo);
			}

			// The Dead event is raised last, after every other death step.
			KdSubject.Trigger(
				new TargetEventData(
					TargetEventTypes.Dead,
					this));
		}

		protected virtual void DeadDarken()
		{
			if (CharacterEffect != null)
			{
				CharacterEffect.SetDarken();
				CharacterEffect.enabled = false;
			}
		}

		void SetDeadCapsule()
		{
			// A radius of 0 leaves the capsule as it is.
			if (deadCapsuleRadius == 0)
				return;
			CharacterController.radius = deadCapsuleRadius;

			var center = CharacterController.center;
			// The center shifts against the facing: facing 1 with deadCapsuleX of 0.3 gives
			// center.x of -0.3.
			center.x = -GetDir() * deadCapsuleX;

			// The height is raised to at least the diameter, and center.y = radius keeps the
			// capsule bottom at local y 0.
			if (CharacterController.height < deadCapsuleRadius * 2)
			{
				CharacterController.height = deadCapsuleRadius * 2;
				center.y = deadCapsuleRadius;
			}

			CharacterController.center = center;
		}

		protected virtual void ExecuteKillEnemySKill()
		{
			foreach (var skillId in PlayerStatus.Current.OwnSkills)
			{
				// Every skill the player owns receives the kill, whatever its kind.
				SkillImpl.OnKillEnemy(this, SkillLoader.GetSkillSetting(skillId));
			}
		}

		protected virtual void PlayDeadEffect()
		{
			AssetManager.GetEffects().enemyDestroyEffect.Play(transform.position, Vector3.forward);
		}

		protected virtual float GetDeadHitStopDuration()
		{
			if (IsNoHitStop())
			{
				return 0;
			}

			return Consts.enemyDeadHitStopDuration;
		}

		protected override void ApplyDamageReaction(int damage)
		{
			if (!IsEnabledHitReaction()) return;

			// Pushes the enemy along the negated hit normal, with force equal to hitForce ×
			// reactionForceMulti, capped at 40.
			var source = LastHitInfo.source;
			var reactDir = -LastHitInfo.normal;
			Controller.Impact(reactDir, source.hitForce * reactionForceMulti);
			Controller.CapImpact(40.0f);
		}

		protected bool IsEnabledHitReaction()
		{
			return reactionForceMulti > 0;
		}

		protected void AimToPlayer(
			Transform aimDirection,
			Transform aimArm,
			EnemyGunTrigger trigger,
			bool prediction,
			float aimSpeed = 5,
			bool hasLimit = false)
		{
			Aim(
				player,
				aimDirection,
				aimArm,
				trigger.shotPoint,
				trigger,
				prediction,
				aimSpeed,
				hasLimit);
		}

		protected void AimToPlayer(
			Transform aimDirection,
			Transform aimArm,
			Transform shotPoint,
			EnemyGunTrigger trigger,
			bool prediction,
			float aimSpeed = 5,
			bool hasLimit = false)
		{
			Aim(
				player,
				aimDirection,
				aimArm,
				shotPoint,
				trigger,
				prediction,
				aimSpeed,
				hasLimit);
		}

		/// <summary>
		/// Works in screen space. toPos is the target's screen point, led along its velocity at the
		/// trigger's bullet speed when prediction is set. The arm is rotated so the shot point, not
		/// the arm, lines up with it.
		/// </summary>
		protected void Aim(
			TargetBase target,
			Transform aimDirection,
			Transform aimArm,
			Transform shotPoint,
			EnemyGunTrigger trigger,
			bool prediction,
			float aimSpeed = 5,
			bool hasLimit = false)
		{
			var cam = CameraManager.Inst.Camera;
			Vector3 toPos;
			var armScreenPos = cam.WorldToScreenPoint(aimArm.position);
			var shotScreenPos = cam.WorldToScreenPoint(shotPoint.position);

			if (prediction)
			{
				toPos = cam.WorldToScreenPoint(
					Utils.GetLinePredictionPos(
						aimArm.position,
						target.center.position,
						target.GetVelocity(),
						trigger.GetSpeed()));
			}
			else
			{
				toPos = cam.WorldToScreenPoint(target.center.position);
			}

			var distVeloDotShotPos = Vector3.Dot((toPos - armScreenPos), (toPos - shotScreenPos));
			// A negative dot means the target lies between the arm and the shot point, so the arm
			// position is used as the origin instead.
			if (distVeloDotShotPos < 0)
			{
				shotScreenPos = armScreenPos;
			}

			// This reduces to toPos − shotScreenPos, the direction from the shot origin to the
			// target.
			var dir = toPos - armScreenPos - (shotScreenPos - armScreenPos);
			var aimS = aimSpeed;

			if (hasLimit)
			{
				// Passes the signed angle from the facing vector and a range of ±(90 +
				// aimLimitAngle), so ±120°, to Utils.ClampVector.
				var signedAngle = Vector2.SignedAngle(GetDir() * Vector2.right, dir);
				dir = Utils.ClampVector(
						GetDir() * Vector2.right,
						signedAngle,
						-90 - aimLimitAngle,
						90 + aimLimitAngle);
			}

			// Flips x into the skeleton's mirrored space. RotateTowards turns at most aimSpeed
			// radians per second, so 5 rad/s by default.
			dir.x *= skAnim.skeleton.ScaleX;
			aimDirection.right = Vector3.RotateTowards(
				aimDirection.right,
				dir,
				aimS * Time.deltaTime,
				1f);
		}

		public virtual int GetDir()
		{
			// Returns the mirror sign that Face last wrote into ScaleX.
			return (int)skAnim.skeleton.ScaleX;
		}

		public virtual int GetToPlayerDirZ()
		{
			return player.transform.position.z > transform.position.z ? 1 : -1;
		}

		public int GetToPlayerDir()
		{
			return player.transform.position.x > transform.position.x ? 1 : -1;
		}

		public string GetDir4Str()
		{
			// Only NE or SE is returned; north directions map to NE and south to SE, as ScaleX mirrors east and west.
			return (dir4 == Dir4.NE || dir4 == Dir4.NW ? 
				Dir4.NE : Dir4.SE).FastToString();
		}

		public Dir4 GetDir4()
		{
			return dir4;
		}

		public void SetAirEnemy()
		{
			// An air enemy ignores collisions with the low-object layers and is not pulled by
			// gravity.
			CharacterController.excludeLayers = LayerMasks.lowObjectMask;
			Controller.GravityActive = false;
		}

		public void AddAcid(Transform acid)
		{
			// A child named "Acid" is created on first use to hold every attached acid.
			if (acidParent == null)
			{
				acidParent = new GameObject("Acid").transform;
				acidParent.SetParent(transform);
			}

			acids ??= new ();

			acids.Add(acid);
			acid.SetParent(acidParent);
		}

		void ClearAcid()
		{
			if (acids == null)
			{
				return;
			}

			// Only active acids go back to the pool; inactive ones are just dropped from the list.
			foreach (var acid in acids)
			{
				if (acid.gameObject.activeSelf)
					Pool.PlayerAttacks.Despawn(acid);
			}

			acids.Clear();
		}

		public virtual void Revive()
		{
			// Restores what OnDead changed. The fsm is unlocked before ChangeState to Revive, and
			// the radius is set to 0.4 with center.x back at 0.
			skAnim.gameObject.layer = LayerMasks.enemyLayer;
			fsm.isLocked = false;
			CharacterEffect.ClearDark();
			CharacterEffect.enabled = true;
			CharacterEffect.ToggleSilhouette(true);
			Character.ConditionState.ChangeState(KdCharacterConditions.Normal);
			CharacterController.radius = 0.4f;
			ResetControllerImpactFallOff();
			var center = CharacterController.center;
			center.x = 0f;
			CharacterController.center = center;
			Hp = maxHp;

			ToggleHitter(true);
			fsm.ChangeState(EnemyStates.Revive);
		}

		public void DisableNavmeshObstacle()
		{
			if (TryGetComponent<NavMeshObstacle>(out var obstacle))
			{
				obstacle.enabled = false;
			}
		}

		public virtual void OnTrigger(PlayerEventData eventData)
		{
			// A player Init or MeleeSequenceReset event restarts the melee combo bonus at 0.
			if (eventData.eventType == PlayerEventTypes.Init ||
				eventData.eventType == PlayerEventTypes.MeleeSequenceReset)
			{
				meleeSequence = 0;
			}
		}

		protected virtual void OnEnable()
		{
			KdSubject.AddListener<PlayerEventData>(this);
		}

		/// <summary>
		/// Pending damage numbers are dropped. The acid list is only emptied; unlike ClearAcid,
		/// this despawns nothing.
		/// </summary>
		protected virtual void OnDisable()
		{
			KdSubject.RemoveListener<PlayerEventData>(this);
			sumDamageInfo.Reset();

			if (damageInfoQueue != null)
				damageInfoQueue.Clear();

			if (acids != null)
				acids.Clear();
		}

		public KdCharacterPathfinder3D Pathfinder { get; private set; }
		public KdCharacterMovement CharacterMovement { get; private set;}

		public PathFindTypes PathFindType { get; set; }
		public FacingMode FacingMode { get; set; }

		public EnemyTypes enemyType;
		public SkeletonAnimation skAnim;
		public Transform floatingTextPos;
		public bool noExpMoney;
		public bool IsMoveToPlayer { get; set; }
		public bool IsDisabledEnemyMark { get; set; }

		/// <summary>
		/// Created in Awake. It is locked on death and unlocked by Revive.
		/// </summary>
		protected MonsterLove.StateMachine.StateMachine<EnemyStates, Driver> fsm;
		/// <summary>
		/// A value of 0 or less turns off hit knockback through IsEnabledHitReaction.
		/// </summary>
		[SerializeField] protected float reactionForceMulti;
		protected Player player;
		[SerializeField] protected DamageSourceFlags weakFlag;
		[SerializeField] protected float deadCapsuleX;
		[SerializeField] protected float deadCapsuleRadius;
		[SerializeField] protected bool disabledGroundTrap;

		/// <summary>
		/// Only updated when Face receives a non-zero z.
		/// </summary>
		protected Dir4 dir4;
		protected bool enableOutRangeKill = true;
		/// <summary>
		/// Widens the ±90° aim clamp by this many degrees on each side.
		/// </summary>
		static readonly float aimLimitAngle = 30;
		static readonly float outRangeKillDistance = 2;

		/// <summary>
		/// The last z and x passed to Face, both 0 until the first call.
		/// </summary>
		int tmpDirZ;
		int tmpDirX;
		/// <summary>
		/// meleeSequence counts knife hits in the current combo; meleeSequenceTime is when the
		/// combo expires.
		/// </summary>
		int meleeSequence;
		float meleeSequenceTime;

		protected Material originalMaterial;
		protected DamageInfo sumDamageInfo;
		protected DamageInfo damageInfo;
		protected DamageInfoQueue damageInfoQueue;
		float sumDamageInfoShowTime;
		protected Transform acidParent;
		/// <summary>
		/// Created on the first AddAcid call, so it can be null until then.
		/// </summary>
		List<Transform> acids;

		protected bool disableSumDamageInfo;
		protected bool disableTotalDamageAdd;
	}
}
