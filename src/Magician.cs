/*
 * Drives a teleporting caster enemy through Init, Teleport, an attack state and Idle, then back to
 * Teleport. The handlers are named after EnemyStates values with an _Enter or _Update suffix.
 * level picks the skin and the blow sprite, and level 2 marks the mid boss, which alternates
 * RoundShot and RandomShot instead of the single Shot. The projectile, position and marker arrays
 * are sized once in Awake and shared by every attack. Teleport clears the previous attack's
 * projectiles after choosing the next state, and Dead clears them without force. Spine animation
 * events trigger the hide effect, the hat animation and the death knockback.
 */
using Spine;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

namespace Alvimex
{
	public class Magician : Enemy
	{
		#region Inspector
		// 개별 설정
		[Space]
		[SerializeField]
		AudioClip teleportHideClip;
		[SerializeField]
		AudioClip teleportClip;

		// 텔레포트 관련
		[Space]
		[SerializeField]
		Transform teleportHideEffectPrefab;
		[SerializeField]
		Transform teleportEffectPrefab;
		[SerializeField]
		Transform shotTeleportEffectPrefab;
		[SerializeField]
		Transform teleportHideCenter;
		[SerializeField]
		Transform circleProjectilePrefab;
		[SerializeField]
		float idleTime;
		[SerializeField]
		float teleportHideDuration;
		[SerializeField]
		float teleportEffectDuration;
		[SerializeField]
		float teleportRoomOffset;
		[SerializeField]
		float deadForce = 20f;
		[SerializeField]
		float deadImpactFallOff = 5f;
		[SerializeField]
		WaitPair shotWait;
		[SerializeField]
		WaitPair teleportWait;
		[SerializeField]
		int level;

		// 라이트
		[Space]
		[SerializeField]
		GameObject chargeLight;
		[SerializeField]
		GameObject teleportLight;

		// 파훼 연출
		[Space]
		[SerializeField]
		BlownObject blowObjectPrefab;
		[SerializeField]
		Sprite[] blowSprites;

		[SerializeField, Header("MidBoss")]
		Transform circleProjectileSubPrefab;
		[SerializeField]
		int roundShotNum;
		[SerializeField]
		int randomShotNum;
		[SerializeField]
		WaitPair randomShotWait;
		[SerializeField]
		float randomShotDistanceToOther = 2f;
		[SerializeField]
		float roundShotDistanceToOther = 2f;
		#endregion

		/// <summary>
		/// Value of level that selects the mid-boss attacks, the 1.5 scale and the larger hide
		/// effect.
		/// </summary>
		readonly int midBoss = 2;
		/// <summary>
		/// Minimum distance a teleport destination must keep from every enemy and from the player;
		/// it is compared against float distances.
		/// </summary>
		readonly int spawnDistanceToOther = 3; // Enemy 최소 스폰 거리

		MeshRenderer charaRenderer;
		CircleProjectile[] circleProjectiles;
		Vector3[] circlePositions;
		/// <summary>
		/// Floor markers shown under upcoming multi-shot projectiles; they are only allocated for
		/// the mid boss.
		/// </summary>
		TeleportShotEffect[] shotTeleportEffects;

		/// <summary>
		/// Holds 0 or 1; Teleport reads it to choose the mid-boss attack and then flips it, so the
		/// two patterns alternate from a random start.
		/// </summary>
		int midBossShotType;
		#region Unity Events
		protected override void Awake()
		{
			base.Awake();
			// Teleport disables this renderer to hide the body, and Dead turns it back on.
			charaRenderer = skAnim.GetComponent<MeshRenderer>();
			// Subscribed once here, so animation events are handled in every state, including the
			// intro played from Init.
			skAnim.AnimationState.Event += OnAnimationEvent;

			if (level == midBoss)
			{
				// Easy mode trims the mid-boss volleys before the arrays are sized: for example, 4
				// round shots and 8 random shots become 3 and 5.
				if (GameManager.Inst.IsEasy())
				{
					roundShotNum--;
					randomShotNum -= 3;
				}

				// All three arrays take the random-shot count and are reused by RoundShot, which
				// fills only its first roundShotNum slots.
				shotTeleportEffects = new TeleportShotEffect[randomShotNum];
				circleProjectiles = new CircleProjectile[randomShotNum];
				circlePositions = new Vector3[randomShotNum];
				// With int arguments, Random.Range excludes the upper bound, so this yields 0 or
				// 1.
				midBossShotType = Random.Range(0, 2);
			}
			else
				circleProjectiles = new CircleProjectile[1];
		}

		#endregion

		/// <summary>
		/// Level 0 uses the Lv1 skin, level 1 uses Lv2, and any other value uses Lv3.
		/// </summary>
		IEnumerator Init_Enter()
		{
			// 스킨 세팅
			skAnim.SetSkinAndApply(skAnim.skeleton.Data.FindSkin(
				level == 0 ? "Lv1" :
				level == 1 ? "Lv2" : "Lv3"));

			if (level == midBoss)
			{
				// 플레이어 뒤쪽에서 플레이어를 바라보며 스폰
				skAnim.transform.localScale = Vector3.one * 0.5f;

				// MixDuration 0 starts the intro without blending from the previous pose.
				TrackEntry initEntry = skAnim.AnimationState.SetAnimation(0, "MidBossInit", false);
				initEntry.MixDuration = 0f;
				// The half scale lasts for exactly one frame of the intro; after that the mid boss
				// is drawn at 1.5, which the hide effect scale in OnAnimationEvent matches.
				yield return null;

				skAnim.transform.localScale = Vector3.one * 1.5f;
				yield return new WaitUntil(() => initEntry.IsComplete);
			}
			else
			{
				// 플레이어를 바라보게 처리
				FaceToPlayer();
				skAnim.AnimationState.SetAnimation(0, "Idle", loop: true);
				yield return new WaitForSeconds(Random.Range(0f, 0.5f));
			}

			// Facing is tracked only after the intro; Teleport switches it off again while the
			// body is hidden.
			FacingMode = FacingMode.Pos;
			fsm.ChangeState(EnemyStates.Teleport);
		}

		void Idle_Enter()
		{
			skAnim.AnimationState.SetAnimation(0, "Idle", loop: true);
			// Idle_Update leaves for Teleport once this counter reaches idleTime; the random start
			// of 0 to 0.5 shifts that moment for each instance.
			fsm.tmpTime = Random.Range(0f, 0.5f);
		}

		void Idle_Update()
		{
			if (fsm.tmpTime >= idleTime)
				fsm.ChangeState(EnemyStates.Teleport);
		}

		IEnumerator Shot_Enter()
		{
			skAnim.AnimationState.SetAnimation(0, "Chant", loop: true);
			// The charge animation plays through the delay half of shotWait before the projectile
			// appears.
			yield return shotWait.DelayWait;

			// The spawn point is 0.2 units along the facing direction on x, and y is then forced
			// onto defaultYPlane.
			Vector3 pos = transform.position + new Vector3(GetDir() * 0.2f, 0, Consts.defaultYPlane);
			pos.y = Consts.defaultYPlane;
			circleProjectiles[0] = Pool.EnemyAttacks.Spawn(circleProjectilePrefab, pos).GetComponent<CircleProjectile>();

			// Firing waits, polling once per frame, until the spawned projectile reports Idle.
			while (true)
			{
				if (circleProjectiles[0].State == CircleProjectile.States.Idle)
					break;
				yield return null;
			}

			// Non-mid-boss levels fill only slot 0, so this fires the single projectile.
			ShotCircleProjectile();

			yield return shotWait.CooldownWait;

			fsm.ChangeState(EnemyStates.Idle);
		}

		IEnumerator RoundShot_Enter()
		{
			skAnim.AnimationState.SetAnimation(0, "ChantAdv", loop: true);

			for (int i = 0; i < roundShotNum; i++)
			{
				// The first round shot sits at the Magician's own position; the others are random
				// room points kept apart from the earlier ones.
				if (i == 0)
					circlePositions[i] = transform.position;
				else
					circlePositions[i] = GetMultiAttackPos(i, roundShotDistanceToOther);

				shotTeleportEffects[i] = Pool.Effects.Spawn(shotTeleportEffectPrefab, circlePositions[i]).GetComponent<TeleportShotEffect>();
				shotTeleportEffects[i].Show(teleportEffectDuration);
			}

			yield return shotWait.DelayWait;
			// The markers are hidden before the projectiles spawn on the same points.
			HideTeleportShotEffect();

			for (int i = 0; i < roundShotNum; i++)
			{
				Vector3 pos = circlePositions[i];
				pos.y = Consts.defaultYPlane;
				circleProjectiles[i] = Pool.EnemyAttacks.Spawn(circleProjectilePrefab, pos).GetComponent<CircleProjectile>();
			}

			// Only the first projectile's state gates the volley, and all of them are then fired
			// together.
			while (true)
			{
				if (circleProjectiles[0].State == CircleProjectile.States.Idle)
					break;
				yield return null;
			}

			ShotCircleProjectile();

			yield return shotWait.CooldownWait;

			fsm.ChangeState(EnemyStates.Idle);
		}

		IEnumerator RandomShot_Enter()
		{
			skAnim.AnimationState.SetAnimation(0, "ChantAdv", loop: true);

			for (int i = 0; i < randomShotNum; i++)
			{
				// Here the Magician's own position is written last, so the random points before it
				// are chosen without regard to it.
				if (i == randomShotNum - 1)
					circlePositions[i] = transform.position;
				else
					circlePositions[i] = GetMultiAttackPos(i, randomShotDistanceToOther);

				shotTeleportEffects[i] = Pool.Effects.Spawn(shotTeleportEffectPrefab, circlePositions[i]).GetComponent<TeleportShotEffect>();
				// The show time shrinks by one randomShotWait.delay per index, which matches the
				// stagger of this loop. With 5 shots, a stagger of 0.2 and shotWait.delay 1,
				// marker 0 gets 2.0 and marker 4 gets 1.2 but appears 0.8 later, so if DelayWait
				// lasts delay seconds, both run out at the same moment.
				shotTeleportEffects[i].Show(randomShotWait.delay * (randomShotNum - i) + shotWait.delay);

				yield return randomShotWait.DelayWait;
			}

			yield return shotWait.DelayWait;

			for (int i = 0; i < randomShotNum; i++)
			{
				Vector3 pos = circlePositions[i];
				pos.y = Consts.defaultYPlane;
				// Sub-prefab projectiles appear one per randomShotWait cooldown, and each one's
				// marker is hidden as it spawns.
				circleProjectiles[i] = Pool.EnemyAttacks.Spawn(circleProjectileSubPrefab, pos).GetComponent<CircleProjectile>();

				shotTeleportEffects[i].Hide(teleportEffectDuration);
				yield return randomShotWait.CooldownWait;
			}

			// RandomShot does not go through ShotCircleProjectile, so the light and the Attack
			// animation are set here directly.
			chargeLight.SetActive(false);
			skAnim.AnimationState.SetAnimation(0, "Attack", loop: false);

			yield return shotWait.CooldownWait;

			fsm.ChangeState(EnemyStates.Idle);
		}

		/// <summary>
		/// Shared finisher for Shot and RoundShot: it ends the charge light, plays Attack and fires
		/// every filled slot, skipping the slots that Clear left null.
		/// </summary>
		void ShotCircleProjectile()
		{
			chargeLight.SetActive(false);
			skAnim.AnimationState.SetAnimation(0, "Attack", loop: false);

			foreach (var projectile in circleProjectiles)
				if (projectile != null)
					projectile.Shot();
		}

		// 보라색 발판 숨기기
		void HideTeleportShotEffect()
		{
			// This is null for every level except the mid boss, because only the mid boss
			// allocates the array.
			if (shotTeleportEffects == null)
				return;

			foreach (var effect in shotTeleportEffects)
				if (effect != null && effect.gameObject.activeSelf)
					effect.Hide(teleportEffectDuration);
		}

		// 구체 삭제 함수
		void Clear(bool isForce)
		{
			// Every slot is cleared, not just the ones the last attack filled, and each is nulled
			// so that later attacks never reach an old projectile. isForce is true from Teleport
			// and false from Dead.
			for (int i = 0; i < circleProjectiles.Length; i++)
			{
				if (circleProjectiles[i] != null)
					circleProjectiles[i].Clear(isForce);

				circleProjectiles[i] = null;
			}
		}

		// 다중 shot의 경우
		// index번 째의 원형 공격의 위치
		Vector3 GetMultiAttackPos(int index, float distance)
		{
			// Tries up to 100 random room points and returns the first one that is at least
			// distance from every chosen point with a lower index; if all fail, it returns
			// Vector3.zero.
			for (int i = 0; i < 100; i++)
			{
				var rand = PlayingManager.Inst.Room.GetRandomRoomPos();
				var check = true;

				// Only lower indices are compared, so callers must fill circlePositions in
				// ascending order.
				for (int j = 0; j < index; j++)
				{
					var p = circlePositions[j];
					if (Vector3.Distance(p, rand) < distance)
					{
						check = false;
						break;
					}
				}

				if (check)
					return rand;
			}

			return Vector3.zero;
		}

		IEnumerator Teleport_Enter()
		{
			FacingMode = FacingMode.None;
			skAnim.AnimationState.SetAnimation(0, "TeleportHide", loop: false);
			// The hide animation runs through the delay half of teleportWait, and its Hide event
			// spawns the vanish effect.
			yield return teleportWait.DelayWait;

			if (acidParent != null)
				acidParent.gameObject.SetActive(false);

			// Dropping the player's aim lock keeps the player from targeting the hidden body.
			if (player.Aim.Target == this)
				player.Aim.ResetTarget();
			charaRenderer.enabled = false;
			IsDisabledEnemyMark = true;

			Controller.IgnoreFloorGimmick = true;
			ToggleHitter(false);
			CharacterEffect.ToggleSilhouette(false);

			yield return new WaitForSeconds(teleportHideDuration);

			// Each candidate must keep spawnDistanceToOther from the enemies and the player and
			// have a complete NavMesh path to the room centre. If all 100 candidates fail, Move is
			// never called and the Magician reappears where it vanished.
			for (int i = 0; i < 100; i++)
			{
				var pos = PlayingManager.Inst.Room.GetRandomRoomPos(teleportRoomOffset);
				if (CheckEnemyDistance(pos) && CheckToPlayer(pos))
				{
					Move(pos);
					break;
				}
			}

			teleportLight.SetActive(true);
			Pool.Effects.Spawn(teleportEffectPrefab, transform.position);
			SoundManager.Inst.PlaySE(teleportClip, 1f, 1f); // 텔레포트 등장 사운드
			yield return new WaitForSeconds(teleportEffectDuration);

			if (acidParent != null)
				acidParent.gameObject.SetActive(true);

			skAnim.AnimationState.SetAnimation(0, "TeleportShow", loop: false);
			ToggleHitter(true);
			CharacterEffect.ToggleSilhouette(true);
			IsDisabledEnemyMark = false;
			Controller.IgnoreFloorGimmick = false;

			charaRenderer.enabled = true;
			FacingMode = FacingMode.Pos;
			yield return teleportWait.CooldownWait;
			teleportLight.SetActive(false);

			if (level == midBoss)
			{
				// 번갈아 가며 공격하기
				if (midBossShotType == 1)
					fsm.ChangeState(EnemyStates.RoundShot);
				else
					fsm.ChangeState(EnemyStates.RandomShot);

				// Abs(1 - t) maps 1 to 0 and 0 to 1.
				midBossShotType = Mathf.Abs(1 - midBossShotType);
			}
			else
				fsm.ChangeState(EnemyStates.Shot);

			// This runs after ChangeState: the charge light stays on until the attack turns it
			// off, and Clear(true) removes whatever the previous attack left behind.
			chargeLight.SetActive(true);
			// 이전 공격 청소
			Clear(true);
		}

		// 텔레포트 하려는 위치가 다른 적과 플레이어로부터 spawnDistanceToOther 만큼 떨어져 있는지 체크
		bool CheckEnemyDistance(Vector3 pos)
		{
			var enemys = PlayingManager.Inst.Room.GetEnemies();
			foreach (var enemy in enemys)
			{
				if (Vector3.Distance(enemy.transform.position, pos) < spawnDistanceToOther)
					return false;
			}

			if (Vector3.Distance(player.transform.position, pos) < spawnDistanceToOther)
				return false;

			return true;
		}

		bool CheckToPlayer(Vector3 pos)
		{
			// 방 중심으로부터 도달 가능한 위치인지 체크
			var navMeshPath = PlayingManager.Inst.NavMeshPath;
			// Accepts pos only if NavMesh finds a complete path from it to the room centre; a
			// failed or partial path rejects it. The path object is shared through PlayingManager
			// and is overwritten here.
			var result = NavMesh.CalculatePath(pos, PlayingManager.Inst.Room.center, NavMesh.AllAreas, navMeshPath);
			if (result == false)
				return false;

			if (navMeshPath.status != NavMeshPathStatus.PathComplete)
				return false;

			return true;
		}

		void Dead_Enter()
		{
			// 텔레포트 빛 끈다
			teleportLight.SetActive(false);
			chargeLight.SetActive(false);
			// The body may have died while hidden mid-teleport, so it is shown again here.
			charaRenderer.enabled = true;
			// 이전 공격 청소
			Clear(false);
			skAnim.AnimationState.SetAnimation(0, "Dead", loop: false);
			HideTeleportShotEffect();
			// The blown pieces are parented to the Magician's parent and copy the skeleton scale,
			// which is 1.5 for the mid boss; blowSprites needs an entry for every level in use.
			var blown = Instantiate(blowObjectPrefab, center.position, Quaternion.identity, transform.parent);
			blown.transform.localScale = skAnim.transform.localScale;
			blown.Blow(blowSprites[level], GetDamageDir());
		}

		void OnAnimationEvent(TrackEntry trackEntry, Spine.Event e)
		{
			if (e.Data.Name == "Hide")
			{
				// The effect is scaled to 1.5 for the mid boss to match its skeleton.
				Pool.Effects.Spawn(teleportHideEffectPrefab, teleportHideCenter.position).transform.localScale = Vector3.one * (level == midBoss ? 1.5f : 1f);
				SoundManager.Inst.PlaySE(teleportHideClip);
			}
			else if (e.Data.Name == "Show")
			{
				//나타날때 기술 별 HAT SET
				if (level >= 1)
				{
					// From level 1 upward, the Show event replaces the animation on track 0 with
					// HatSet.
					skAnim.AnimationState.SetAnimation(0, "HatSet", false);
				}
			}

			//파훼 모션
			else if (e.Data.Name == "DeadBlow")
			{
				// DeadBlow pushes the body along the damage direction with deadForce, decaying at
				// deadImpactFallOff.
				Controller.ImpactFalloff = deadImpactFallOff;
				Controller.Impact(GetDamageDir(), deadForce);
			}
		}
	}
}
