/*
 * Drives the player character: it mirrors HP from PlayerStatus.Current, handles damage, death,
 * revival and game over, and keeps skill-driven companions and modifiers in line with the owned
 * skills. Damage flows from CalcDamage through ApplyHp into OnDamage, which picks one of two
 * coroutines; each sets the shared invincibleTimer, locks input during hit stop and blinks the
 * sprite. Skill changes arrive as SystemEventData through KdSubject, only while the component is
 * enabled, and rebuild abilities via ResetAbility. Each fixed step records the smoothed velocity
 * that GetVelocity reports, and each frame pulls the player back onto the NavMesh after a fall.
 */
using Spine.Unity;
using UnityEngine;
using System.Collections;
using UnityEngine.AI;
using Spine.Unity.Examples;
using Spine;
using static UnityEngine.EventSystems.EventTrigger;
using Cinemachine;
using System.Collections.Generic;
using TMPro;
using DG.Tweening;
using UnityEngine.InputSystem.LowLevel;

namespace Alvimex {
	public class Player : TargetBase,
		IObserver<SystemEventData>
	{
		public SkeletonAnimation skAnim;
		public Transform floatingTextPos;
		public Transform operationTextPos;
		public Transform cameraTarget;
		[SerializeField] private Emotion emotion;
		[SerializeField] private EffectDefine damageEffect;
		[SerializeField] private EffectDefine deadEffect;
		[SerializeField] private Material gameOverMaterial;
		[SerializeField, Header("ダメージ時")] private float damageInputDisabledTime = 1;
		[SerializeField] private float hitStopTime = 0.2f;
		[SerializeField] private float reactionForce = 2;
		[SerializeField, Header("Skill")] private Transform bitPoint;
		[SerializeField] private AudioClip reviveClip;
		/// <summary>
		/// Ring buffer of the last 10 fixed-step velocities; CalcVelocity averages it to smooth
		/// GetVelocity.
		/// </summary>
		private Vector3[] moveVelocities = new Vector3[10];
		/// <summary>
		/// Falls back to the aim vector when the controller has no movement direction, so a
		/// standing player still faces somewhere.
		/// </summary>
		public Vector3 Direction
		{
			get
			{
				if(Controller.CurrentDirection == Vector3.zero)
					return Aim.AimVector;
				return Controller.CurrentDirection;
			}
		}
		public KdCharacterMovement Movement { get; private set; }
		public PlayerDash Dash { get; private set; }
		public PlayerInteract Interact { get; private set; }
		public PlayerGun Gun { get; private set; }
		public PlayerMelee Melee { get; private set; }
		public PlayerAim Aim { get; private set; }
		public Dir8 Dir8 { get; set; }
		public bool IsLastDamageInstantHp { get; private set; }
		public bool IsDisableDropStageRecovery { get; set; }
		Coroutine damageCoroutine;
		PlayerBitkun bitkun;
		PlayerRibbon ribbon;
		PlayerShieldKun shieldKun;
		public bool IsEnableDoubleDamage { get; set; }
		public float EnemyBulletSpeedMulti { get; set; }
		public float ExtraDamagePercent { get; set; }
		GameObject powerUpUntilDamagedEffect;
		/// <summary>
		/// Below this height Update calls DropFromStage every frame until the player is moved back
		/// up.
		/// </summary>
		float deadY = -0.5f;
		Vector3 moveVelocity;
		int moveVelocityIndex = 0;
		bool isGiveUp;
		protected override void Awake()
		{
			base.Awake();
			// HP lives in PlayerStatus.Current; these fields are copies that ApplyHp and Revive
			// refresh after each change.
			Hp = PlayerStatus.Current.Hp;
			maxHp = PlayerStatus.Current.MaxHp;
			Movement = GetComponent<KdCharacterMovement>();
			Dash = GetComponent<PlayerDash>();
			Gun = GetComponent<PlayerGun>();
			Melee = GetComponent<PlayerMelee>();
			Aim = GetComponent<PlayerAim>();
			Interact = GetComponent<PlayerInteract>();
			ribbon = GetComponent<PlayerRibbon>();
			deadEffect.IsOneShotSE = true;
		}
		void Start()
		{
			SingletonMonoBehaviour<CameraManager>.Inst.SetTarget(cameraTarget);
			ResetAbility();
		}

		protected override void Update()
		{
			base.Update();
			if(transform.position.y < deadY)
				DropFromStage();
			// OnDead switches the condition to Dead first, so this check fires only once per
			// death.
			if(IsDead() && Character.ConditionState.CurrentState != KdCharacterConditions.Dead)
				OnDead();
		}

		void FixedUpdate()
		{
			CalcVelocity();
		}
		void DropFromStage()
		{
			if(IsDisableDropStageRecovery)
				return;
			// Looks for a NavMesh point within 10 units of the fall position; if none is found,
			// the player goes to the room centre.
			if(NavMesh.SamplePosition(transform.position, out var hit, 10, NavMesh.AllAreas))
			{
				Move(hit.position);
			}
			else
			{
				Move(SingletonMonoBehaviour<PlayingManager>.Inst.Room.center);
			}
		}
		Vector3 prePos;
		void CalcVelocity()
		{
			// Example: moving 0.1 units in a 0.02 s step gives 5 units/s, clamped to the
			// movement's max speed before it is stored.
			var dv = (transform.position - prePos) / Time.fixedDeltaTime;
			moveVelocities[moveVelocityIndex] = Vector3.ClampMagnitude(dv, Movement.GetMaxSpeed());
			// Advances the slot and wraps 9 back to 0, so the newest sample overwrites the oldest.
			moveVelocityIndex = (++moveVelocityIndex) % moveVelocities.Length;
			moveVelocity = Vector3.zero;
			for(var i = 0; i < moveVelocities.Length; ++i)
			{
				moveVelocity += moveVelocities[i]; 
			}
			moveVelocity /= moveVelocities.Length;
			prePos = transform.position;
		}
		
		protected override int CalcDamage(HitInfo hitInfo)
		{
			// Touch damage counts as zero until the time set by SetTouchDamageDisable; other
			// sources still hit.
			if(touchDamageDisableTimer > Time.time && hitInfo != null && hitInfo.source is TouchDamage)
				return 0;
			// Damage per hit is 1, or 2 while double damage is on, whatever the hit's own
			// strength.
			if(!IsEnableDoubleDamage)
				return 1;
			else
				return 2;
		}

		public override void ApplyHp(int n)
		{
			// Once dead, further HP changes are ignored until Revive restores HP through
			// PlayerStatus.
			if(IsDead())
				return;
			int lastHp = PlayerStatus.Current.Hp;
			PlayerStatus.Current.HpDamage(n);
			if(n < 0)
				IsLastDamageInstantHp = lastHp == PlayerStatus.Current.Hp;
			Hp = PlayerStatus.Current.Hp;
		}
		protected override void OnDamage(HitInfo hitInfo, int damage)
		{
			base.OnDamage(hitInfo, damage);
			// This branch returns early, so it skips skill reactions, the damage or death effect,
			// the Idle switch and the stun coroutine.
			if(IsLastDamageInstantHp)
			{
				StartCoroutine(OnInstantHpDamage());
			KdSubject.Trigger(new PlayerEventData(PlayerEventTypes.InstantHpDamaged));
				return;
			}
			else
			{
				// スキルの能力を発動させる
				foreach(var id in PlayerStatus.Current.OwnSkills)
				{
					SkillImpl.OnDamage(SingletonMonoBehaviour<PlayingManager>.Inst.Player, PlayerStatus.Current, SkillLoader.GetSkillSetting(id));
				}
			KdSubject.Trigger(new PlayerEventData(PlayerEventTypes.Damaged));
			}
			// HP=0ならdead演出
			if(IsReallyDead())
				deadEffect.Play();
			else
				damageEffect.Play();
			// The Idle switch runs even on a fatal hit; stun and DamageCoroutine run only when the
			// player survives.
			Character.MovementState.ChangeState(KdMovementStates.Idle);

			if(!IsDead())
			{
				Character.animParam.damaged = true;
				Character.ConditionState.ChangeState(KdCharacterConditions.Stunned);
				this.StopCoroutineNullOK(damageCoroutine);
				damageCoroutine = StartCoroutine(DamageCoroutine());
			}
		}
		/// <summary>
		/// Same timing as DamageCoroutine but without the stun wait: input comes back right after
		/// the hit stop.
		/// </summary>
		IEnumerator OnInstantHpDamage()
		{
			AssetManager.GetEffects().barrierEffect.Play(transform.position, Vector3.forward).transform.parent = transform;
			// A timer of 10 covers the hit stop; it is replaced by the normal damaged
			// invincibility once input is back.
			invincibleTimer = 10;
			SingletonMonoBehaviour<TimeManager>.Inst.HitStop(hitStopTime);
			SingletonMonoBehaviour<InputManager>.Inst.DisablePlayerInput();
			// Waits in unscaled time, so the pause lasts hitStopTime while the hit stop is in
			// effect.
			yield return new WaitForSecondsRealtime(hitStopTime);
			CharacterEffect.ToggleBlink(true);
			SingletonMonoBehaviour<InputManager>.Inst.EnablePlayerInput();
			invincibleTimer = Consts.damagedInvincibleTime;
			yield return new WaitForSeconds(Consts.damagedInvincibleTime);
			CharacterEffect.ToggleBlink(false);
		}

		protected override void ApplyDamageReaction(int damage)
		{
			// No knockback for zero damage or for the path that left status HP unchanged.
			if(damage <= 0 || IsLastDamageInstantHp)
				return;
			// 被ダメ時ノックバック
			var dir = LastHitInfo.pos - transform.position;
			dir.y = 0;
			dir.Normalize();
			Character.animParam.dir = -dir;
			Controller.Impact(-dir, reactionForce);
		}

		/// <summary>
		/// With defaults: 0.2 s hit stop, 1 s of stun with input off, one frame, then
		/// Consts.damagedInvincibleTime of blinking with input back on.
		/// </summary>
		IEnumerator DamageCoroutine()
		{
			invincibleTimer = 10;
			SingletonMonoBehaviour<TimeManager>.Inst.HitStop(hitStopTime);
			SingletonMonoBehaviour<InputManager>.Inst.DisablePlayerInput();
			yield return new WaitForSecondsRealtime(hitStopTime);
			CharacterEffect.ToggleBlink(true);
			yield return new WaitForSeconds(damageInputDisabledTime);
			ribbon.CheckAndPlay();
			Character.ConditionState.ChangeState(KdCharacterConditions.Normal);
			Character.animParam.damaged = false;
			// Waits one frame after the condition returns to Normal before input is re-enabled.
			yield return null;
			SingletonMonoBehaviour<InputManager>.Inst.EnablePlayerInput();
			invincibleTimer = Consts.damagedInvincibleTime;
			yield return new WaitForSeconds(Consts.damagedInvincibleTime);
			CharacterEffect.ToggleBlink(false);
		}

		protected override void OnDead()
		{
			Character.ConditionState.ChangeState(KdCharacterConditions.Dead);
			// Revives while revivableHp remains; otherwise the game is over.
			if(PlayerStatus.Current.revivableHp > 0)
				StartCoroutine(Revive());
			else
				StartCoroutine(this.GameOver());
		}

		IEnumerator GameOver()
		{
			CharacterController.enabled = false;
			GetComponent<Rigidbody>().detectCollisions = false;
			Character.animParam.damaged = true;
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.PlayerDead));
			SingletonMonoBehaviour<SoundManager>.Inst.StopBGM();
			// After Kill (giving up) the one-second pause is skipped.
			if(!isGiveUp)
				yield return new WaitForSecondsRealtime(1);
			Character.animParam.dead = true;
			Pool.DespawnAll();
			// Swaps the skeleton's primary atlas material for the game-over material.
			skAnim.CustomMaterialOverride[skAnim.SkeletonDataAsset.atlasAssets[0].PrimaryMaterial] = gameOverMaterial;
			Controller.enabled = false;
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.GameOver));
		}

		IEnumerator Revive()
		{
			Character.animParam.dead = true;
			SingletonMonoBehaviour<InputManager>.Inst.DisablePlayerInput();
			// At home the wait is 3 s; elsewhere it is 5 s in total, with the revive effect at 3 s
			// and the Revive event at 4 s.
			if(SingletonMonoBehaviour<GameManager>.Inst.IsHome())
			{
				yield return new WaitForSeconds(3);
			}
			else
			{
				yield return new WaitForSeconds(3);
				Instantiate(AssetManager.GetEffects().reviveEffect, transform.position, Quaternion.identity, transform);
				yield return new WaitForSeconds(1);
				KdSubject.Trigger(new SystemEventData(SystemEventTypes.Revive));
				yield return new WaitForSeconds(1);
			}
			PlayerStatus.Current.HpRecovery(PlayerStatus.Current.revivableHp);
			Hp = PlayerStatus.Current.revivableHp;
			// Clearing revivableHp makes the next death a game over and lets IsReallyDead become
			// true.
			PlayerStatus.Current.revivableHp = 0;

			// 999 keeps the player invincible through the revive animation and stays under the
			// 1000 debug threshold.
			invincibleTimer = 999;
			yield return new WaitForSeconds(SingletonMonoBehaviour<GameManager>.Inst.IsHome() ? 0.5f : 1f);
			Character.animParam.dead = false;
			Character.animParam.revive = true;
			SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(reviveClip);
			// Resumes only after something else clears the revive flag, which ends the animation.
			yield return new WaitUntil(() => !Character.animParam.revive);
			ribbon.CheckAndPlay();
			Character.ConditionState.ChangeState(KdCharacterConditions.Normal);
			SingletonMonoBehaviour<InputManager>.Inst.EnablePlayerInput();
			// Post-revive invincibility and the blink both last the Revive skill's fVal2 seconds.
			invincibleTimer = SkillLoader.GetSkillSetting(SkillIds.Revive).fVal2;
			CharacterEffect.ToggleBlink(true);
			yield return new WaitForSeconds(invincibleTimer);
			CharacterEffect.ToggleBlink(false);
		}
		public void Win(bool toggle)
		{
			Character.animParam.win = toggle;
			if(bitkun != null) bitkun.ToggleWin(toggle);
		}

		/// <summary>
		/// Order matters: abilities are reset, passive skills reapplied, then status speed
		/// multiplied onto MovementSpeedMultiplier.
		/// </summary>
		public void ResetAbility()
		{
			Character.ResetAbilities();
			// スキル
			foreach(var id in PlayerStatus.Current.OwnSkills)
			{
				SkillImpl.OnInitPassive(this, PlayerStatus.Current, SkillLoader.GetSkillSetting(id));
			}
			Movement.MovementSpeedMultiplier *= PlayerStatus.Current.moveSpeedMulti;
			// ビットくんスキルを持っているならビットくんを発動
			var isBitkun = PlayerStatus.Current.HasSkill(SkillIds.Bitkun);
			// The companion bit object is spawned when the skill is gained and destroyed when it
			// is lost.
			if(isBitkun && bitkun == null)
			{
				bitkun = Instantiate(AssetManager.GetEffects().bitkunPrefab);
				bitkun.Init(bitPoint);
			}
			else if(!isBitkun && bitkun != null)
			{
				Destroy(bitkun.gameObject);
				bitkun = null;
			}
			// シールドくんスキルを持っているならシールドくんを発動
			var isShieldKun = PlayerStatus.Current.HasSkill(SkillIds.ShieldKun);
			// The shield companion is created once as a child and then only toggled active, never
			// destroyed.
			if(isShieldKun && shieldKun == null)
				shieldKun = Instantiate(AssetManager.GetEffects().shieldkunPrefab, transform);
			if(shieldKun != null)
				shieldKun.gameObject.SetActive(isShieldKun);
			EnemyBulletSpeedMulti = 1;
			ExtraDamagePercent = 0;
			IsEnableDoubleDamage = false;
		}
		public override void Move(Vector3 pos)
		{
			// A target height of exactly 0 is lifted to 0.04.
			if(pos.y == 0)
				pos.y = 0.04f;
			base.Move(pos);
			if(bitkun != null)
				bitkun.ResetPos();
		}

		public void Emote(Emos emos)
		{
			emotion.Init(emos);
		}
		public override void SetForceInvincible(bool toggle)
		{
			// The hitter collider doubles as an invincibility flag: IsInvincible and
			// IsDashInvinsible report true while it is disabled.
			mainAttackHitter.col.enabled = !toggle;
		}
		float touchDamageDisableTimer;
		public void SetTouchDamageDisable(float time)
		{
			// Stores an absolute time; CalcDamage compares it to Time.time.
			touchDamageDisableTimer = Time.time + time;
		}
		public bool IsDashInvinsible()
		{
			return !mainAttackHitter.col.enabled;
		}
		public void ToggleDebugInvincible()
		{
			// Toggles between 0 and a huge timer; the 1000 threshold sets it apart from the 10 and
			// 999 used by the damage and revive coroutines.
			invincibleTimer = IsDebugInvincible() ? 0 : 99999999;
		}
		public bool IsDebugInvincible()
		{
			return invincibleTimer > 1000;
		}
		public override bool IsInvincible()
		{
			return base.IsInvincible() || !mainAttackHitter.col.enabled;
		}
		public bool IsReallyDead()
		{
			return IsDead() && PlayerStatus.Current.revivableHp == 0;
		}
		public override void Kill()
		{
			// Marks the death as a give-up so GameOver skips its one-second delay.
			isGiveUp = true;
			base.Kill();
		}
		public void TogglePowerUpUntilDamagedEffect(bool toggle)
		{
			// Created lazily on first use and kept as a child; later calls only toggle it.
			if(powerUpUntilDamagedEffect == null)
			{
				powerUpUntilDamagedEffect = Instantiate(AssetManager.GetEffects().powerUpUntilDamagedEffect, transform.position, Quaternion.identity);
				powerUpUntilDamagedEffect.transform.parent = transform;
			}
			powerUpUntilDamagedEffect.SetActive(toggle);
		}
		/// <summary>
		/// Prepares the player to fall: walls and obstacles stop blocking, movement stops, and drop
		/// recovery is turned off so falling below deadY does not teleport the player.
		/// </summary>
		public void SetDroppableState(float gravity)
		{
			CharacterController.excludeLayers = LayerMask.GetMask("PlatformWall", "Obstacles");
			Movement.enabled = false;
			Movement.StopMovementNoInertia();
			IsDisableDropStageRecovery = true;
			CharacterEffect.ToggleSilhouette(false);
			Controller.Gravity = gravity;
			skAnim.gameObject.layer = LayerMasks.defaultLayer;
			var rend = skAnim.GetComponent<MeshRenderer>();
			rend.sortingOrder = -10;
			rend.sortingLayerName = "Default";
			GetComponent<KdCharacterTargetJump>().enabled = true;
		}
		public void OnTrigger(SystemEventData eventData)
		{
			switch(eventData.eventType)
			{
			case SystemEventTypes.SkillAdd:
			case SystemEventTypes.SkillRemove:
				ResetAbility();
				// Only adding the Ribbon skill plays the ribbon at once; both add and remove
				// rebuild abilities.
				if(eventData.eventType == SystemEventTypes.SkillAdd && (SkillIds)eventData.data == SkillIds.Ribbon)
					ribbon.CheckAndPlay();
				break;
			}
		}

		public override Vector3 GetVelocity()
		{
			return moveVelocity;
		}
	
		/// <summary>
		/// Skill events reach OnTrigger only while this component is enabled.
		/// </summary>
		protected virtual void OnEnable()
		{
			KdSubject.AddListener(this);
		}

		protected virtual void OnDisable()
		{
			KdSubject.RemoveListener(this);
		}
	}

	/// <summary>
	/// Bundles an aim direction, an angle and an optional target into one value.
	/// </summary>
	struct AimInfo
	{
		public Vector3 aimDir;
		public float angle;
		public TargetBase target;
		public AimInfo(Vector3 aimDir, float angle, TargetBase targetBase)
		{
			this.aimDir = aimDir;
			this.angle = angle;
			this.target = targetBase;
		}
	}
}
