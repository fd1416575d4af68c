/*
 * Drives a gun-armed rider on the car boss. Each public attack sets Spine equip tracks, configures
 * one or more gun triggers and, except drive shots, starts a coroutine kept in shotCoroutine. That
 * coroutine updates the gaze and arm aim every frame, waits while TimeManager reports a zero time
 * scale, and ends through CancelShooting. CancelShooting stops the coroutine, cancels every
 * trigger, restores the arm directions and clears tracks 1, 2, 4 and 8. The triggers report back
 * through OnAttack and OnAttackEnd, which play fire animations, add recoil and end the missile and
 * homing loops. SetCarBoss must run before Start, because Start reads isStrong.
 */
namespace Alvimex
{
	using Spine;
	using System.Collections;
	using UnityEngine;

	public class CarGunRoboko : CarRoboko, IAttackReaction
	{
	//==============================================================
	// 定数・変数宣言
	//==============================================================
		private string dirStr = "SE";

		/** 反動の強さ */
		[SerializeField] protected float recoilPower;

		/** 反動が続く時間・回復にかかる時間 */
		[SerializeField] protected float recoilDuration;

		/** 視線移動の暑さ */
		[SerializeField] protected float headDirOffset;

		/** 腕が常にプレイヤーを向けるようになる距離Max */
		[SerializeField] protected float aimLimitDistance;

		/** 腕の向きに適用されるリミット角度 */
		[SerializeField] protected float aimAngleLimit;

		/** 腕がプレイヤーを向いている方向を示す向き */
		[SerializeField] protected Transform aimDir_R;

		/** 腕がプレイヤーを向いている方向を示す向き：左腕用*/
		[SerializeField] protected Transform aimDir_L;

		/** ダンゴムシが生成される起点 */
		[SerializeField] protected Transform aimArm_R;

		/** ボーン位置 */
		[SerializeField] protected Transform recoilBone;

		/** 視線方向 */
		[SerializeField] protected Transform headDir;

		/** プレイヤーの位置に応じて視線方向を動かすための基準点 */
		[SerializeField] protected Transform head;

		/// <summary>
		/// Seconds to wait before the homing laser trigger starts. Back mode adds half of that
		/// trigger's cool time.
		/// </summary>
		[SerializeField] float laserShotDelay;
		/// <summary>
		/// The running attack coroutine. IsShooting reports true while this is non-null, and
		/// CancelShooting clears it.
		/// </summary>
		Coroutine shotCoroutine;
		/// <summary>
		/// While true, Update turns the skeleton toward the player every frame. RandomShot and
		/// RoundShot set it; CancelShooting and OnDead clear it.
		/// </summary>
		bool autoFacing;
		/// <summary>
		/// Built in Start on recoilBone. Update advances it every frame, and Recoil feeds it
		/// impulses.
		/// </summary>
		RecoilShake recoilShake;
		/// <summary>
		/// Kept from the first fire on each track. Later shots rewind TrackTime to 0 instead of
		/// queueing a new entry.
		/// </summary>
		TrackEntry fireR, fireL;

		/// <summary>
		/// The arms' right vectors, captured in Start after the arms are reparented. CancelShooting
		/// restores them.
		/// </summary>
		Vector3 defaultDir_R;
		Vector3 defaultDir_L;

		/** 銃の準備処理が済んでいるか */
		bool isReadyEnd;

		/** ホーミングレーザーの攻撃終了コールバック */
		public bool IsOnAttackEndCalled { get; private set; }

		/** 後方モードか */
		public bool IsBack { get; set; }

		/// <summary>
		/// Start points all six triggers' attackReaction at this object, so every shot calls
		/// OnAttack and OnAttackEnd here.
		/// </summary>
		[SerializeField] private EnemyMultiGunTrigger kakukakuTrigger;
		[SerializeField] private EnemyMultiGunTrigger machineGunTrigger_R;
		[SerializeField] private EnemyMultiGunTrigger machineGunTrigger_L;
		[SerializeField] private EnemyMultiGunTrigger missileTrigger;
		[SerializeField] private EnemyMultiGunTrigger kakukakuHomingTrigger;
		[SerializeField] private EnemyDangoTrigger dangoTrigger;

	//==============================================================
	// メインルーチン
	//==============================================================

		protected override void Start()
		{
			base.Start();

			// isStrong is set only in SetCarBoss, so the skin choice depends on that call coming
			// first.
			if(isStrong)
			{
				var skin = new Skin("roboko");
				var skinData = skAnim.skeleton.Data;
				skin.AddSkin(skinData.FindSkin("Blue"));
				skin.AddSkin(skinData.FindSkin("Normal"));
				skin.AddSkin(skinData.FindSkin("NormalBlue"));
				skin.AddSkin(skinData.FindSkin("Lv23Blue"));
				skin.AddSkin(skinData.FindSkin("StrongCarRobokoBlue"));
				skAnim.SetSkinAndApply(skin);
			}
			else
			{
				skAnim.SetSkinAndApply(skAnim.GetComponent<RobokoSkin>().GetSkin(RobokoSkinIds.Lv2Blue));
			}
			// Start plays "SE/Idle" directly. dirStr matters only when ReadyGun rebuilds the idle
			// name.
			dirStr = IsBack ? "NE" : "SE";
			skAnim.AnimationState.SetAnimation(0, "SE/Idle", true);
			kakukakuTrigger.Volume = 0.5f;
			machineGunTrigger_R.Volume = machineGunTrigger_L.Volume = 0.4f;

			if(IsBack)
			{
				dangoTrigger.IsMute = true;
			}

			kakukakuTrigger.attackReaction = dangoTrigger.attackReaction = machineGunTrigger_L.attackReaction = machineGunTrigger_R.attackReaction = missileTrigger.attackReaction = kakukakuHomingTrigger.attackReaction = this;

			recoilShake = new RecoilShake(recoilBone);

			// After reparenting, the arms' directions are held relative to the car boss, and the
			// captured right vectors become the defaults that CancelShooting restores.
			aimDir_R.transform.parent = carBoss.transform;
			aimDir_L.transform.parent = carBoss.transform;

			defaultDir_R = aimDir_R.right;
			defaultDir_L = aimDir_L.right;
		}

		/// <summary>
		/// Easy values win over strong ones because of the else-if. An easy strong rider gets
		/// missile cool time 3.5, not 2.5.
		/// </summary>
		public override void SetCarBoss(CarBoss carBoss, bool isStrong)
		{
			base.SetCarBoss(carBoss, isStrong);        
			if(isEasy)
			{
				missileTrigger.coolTime = 3.5f;
				kakukakuHomingTrigger.shotNum = 1;
				kakukakuTrigger.coolTime = 0.4f;
				dangoTrigger.coolTime = 0.15f;
			}
			else if(isStrong)
			{
				dangoTrigger.coolTime = 0.1f;
				missileTrigger.coolTime = 2.5f;
			}
		}

		public override void OnInitEnter()
		{
			base.OnInitEnter();
			if(IsBack)
			{
				// Back mode loops "Car/Init2"; front mode plays "Car/Init1" once.
				skAnim.AnimationState.SetAnimation(0, "Car/Init2", true);
			}
			else
			{
				skAnim.AnimationState.SetAnimation(0, "Car/Init1", false);
			}
		}

		public override void ReadyGun()
		{
			// The isReadyEnd guard makes ReadyGun run at most once, so the render separator below
			// is added only once.
			if(isReadyEnd)
			{
				return;
			}
			isReadyEnd = true;
			base.ReadyGun();
			skAnim.AnimationState.SetAnimation(0, dirStr + "/Idle", true);
			if(IsBack)
			{
				skAnim.AnimationState.SetAnimation(3, "Car/SubmachineGun_Reverse", false);
			}
			else
			{
				skAnim.AnimationState.SetAnimation(3, "Car/Front", false);
				// Front mode splits rendering at the "Hand_L" slot into two part renderers, puts
				// both on the enemy layer and moves the second one -0.02 in local z.
				skAnim.separatorSlots.Add(skAnim.skeleton.FindSlot("Hand_L"));
				var separatorSlots = Spine.Unity.SkeletonRenderSeparator.AddToSkeletonRenderer(skAnim);
				separatorSlots.partsRenderers[0].gameObject.layer = LayerMasks.enemyLayer;
				separatorSlots.partsRenderers[0].MeshRenderer.renderingLayerMask = 3;
				separatorSlots.partsRenderers[1].gameObject.layer = LayerMasks.enemyLayer;
				separatorSlots.partsRenderers[1].MeshRenderer.renderingLayerMask = 3;
				separatorSlots.partsRenderers[1].transform.AddLocalPositionZ(-0.02f);
			}
		}

		private void Update()
		{
			if(autoFacing)
			{
				FaceToPlayer();
			}
			// Recoil advances even when no attack is running, so a pending kick settles after
			// CancelShooting.
			recoilShake.UpdateRecoil();
		}

	//==============================================================
	// 照準を合わせながら攻撃する
	//==============================================================

		/** ダンゴムシを照準に合わせて打ち出す */
		public void AimShot(float duration)
		{
			if(isDead)
			{
				return;
			}
			skAnim.AnimationState.SetAnimation(1, "Gun/EquipGun", false);
			skAnim.AnimationState.SetAnimation(4, "Equip/Gatling", false);
			skAnim.AnimationState.SetAnimation(8, "Car/GatlingRotate", true);
			// An aim speed of 1000 rad/s snaps the arm in one frame: at 60 fps, 1000 × 0.0167 ≈
			// 16.7 rad, which is more than π. The coroutine then tracks at 5 rad/s, about 0.083
			// rad (4.8°) per frame.
			Aim(aimDir_R, aimArm_R, dangoTrigger, true, 1000);
			shotCoroutine = StartCoroutine(AimShotCoroutine(duration));
		}

		IEnumerator AimShotCoroutine(float duration)
		{
			// Firing starts the frame after AimShot. IsDrive false puts the dango trigger in aimed
			// mode, the opposite of StartDriveShot.
			yield return null;
			dangoTrigger.IsDrive = false;
			dangoTrigger.StartShot();
			float tmpTime = 0;
			while(tmpTime < duration)
			{
				tmpTime += Time.deltaTime;
				SetHeadDir();
				Aim(aimDir_R, aimArm_R, dangoTrigger, true, 5);
				yield return null;
				// Suspends the loop while TimeManager reports a zero time scale. Each pause
				// pattern below works the same way.
				while(SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0())
				{
					yield return null;
				}
			}

			// When the duration runs out, CancelShooting cancels every trigger and resets the
			// arms, not only the dango trigger.
			CancelShooting();
		}



		/** ホーミングレーザーを照準に合わせて打ち出す */
		public void HomingLaserShot()
		{
			if(isDead)
			{
				return;
			}
			skAnim.AnimationState.SetAnimation(1, "Gun/EquipGun", false);
			skAnim.AnimationState.SetAnimation(4, "Equip/KakukakuLaser", false);
			// The homing laser is not aimed. The skeleton and right arm are fixed to face left in
			// back mode and right in front mode.
			skAnim.skeleton.ScaleX = IsBack ? -1 : 1;
			aimDir_R.right = IsBack ? Vector3.left : Vector3.right;
			shotCoroutine = StartCoroutine(HomingLaserShotCoroutine());
		}

		IEnumerator HomingLaserShotCoroutine()
		{
			IsOnAttackEndCalled = false;
			// Example: laserShotDelay 0.5 and cool time 1 give a 0.5 s wait in front mode and 1.0
			// s in back mode. Back-mode shots are staggered by half a cool time.
			yield return new WaitForSeconds(laserShotDelay + (IsBack ? kakukakuHomingTrigger.coolTime / 2 : 0));
			kakukakuHomingTrigger.StartShot();
			// Loops until any trigger calls OnAttackEnd, since that callback ignores which trigger
			// ended. If it never comes, only CancelShooting stops the loop.
			while(!IsOnAttackEndCalled)
			{
				SetHeadDir();
				yield return null;
				while(SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0())
				{
					yield return null;
				}
			}

			CancelShooting();
		}

		/** ミサイルを打ち出す */
		public void MissileShot(int id)
		{
			if(isDead)
			{
				return;
			}
			skAnim.AnimationState.SetAnimation(1, "Gun/EquipGun", false);
			skAnim.AnimationState.SetAnimation(4, "Equip/Missile", false);
			Aim(aimDir_R, aimArm_R, missileTrigger, false, 1000);
			shotCoroutine = StartCoroutine(MissileCoroutine(id));
		}

		IEnumerator MissileCoroutine(int id)
		{
			// The flag is cleared before the first yield, so an OnAttackEnd left over from an
			// earlier attack cannot end this one at once.
			IsOnAttackEndCalled = false;
			yield return null;
			// Only id 0 waits half the missile cool time before firing. With the strong cool time
			// of 2.5, that is 1.25 s; other ids fire at once.
			if(id == 0)
			{
				yield return new WaitForSeconds(missileTrigger.coolTime / 2);
			}

			missileTrigger.StartShot();
			while(!IsOnAttackEndCalled)
			{
				SetHeadDir();
				Aim(aimDir_R, aimArm_R, missileTrigger, false, 5);
				yield return null;
				while(SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0())
				{
					yield return null;
				}
			}

			CancelShooting();
		}

	//==============================================================
	// 移動しながら発射
	//==============================================================
		/** 移動しながらダンゴムシ・カクカク(1種類)を発射する */
		public void StartDriveShot(bool isGatiling, int dir)
		{
			if(isDead)
			{
				return;
			}
			skAnim.AnimationState.SetAnimation(1, "Gun/EquipGun", false);
			if(isGatiling)
			{
				skAnim.AnimationState.SetAnimation(4, "Equip/Gatling", false);
				skAnim.AnimationState.SetAnimation(8, "Car/GatlingRotate", true);
				dangoTrigger.startDelay = UnityEngine.Random.Range(0, 0.1f);
				dangoTrigger.IsDrive = true;
				dangoTrigger.CreateWait();
				dangoTrigger.StartShot();
			}
			else
			{
				skAnim.AnimationState.SetAnimation(4, "Equip/KakukakuLaser", false);
				kakukakuTrigger.StartShot();
				kakukakuTrigger.startDelay = UnityEngine.Random.Range(0, 0.1f);
				kakukakuTrigger.CreateWait();
			}
			Face(dir);

			// The arm points straight down in front mode and up in back mode. FixedForward then
			// takes the sign of right.y: -forward in front mode and +forward in back mode. headDir
			// is pushed twice the usual gaze offset along the arm.
			aimDir_R.right = IsBack ? Vector3.up : -Vector3.up;
			dangoTrigger.FixedForward = kakukakuTrigger.FixedForward = aimDir_R.right.y * Vector3.forward;
			headDir.localPosition = aimDir_R.right * headDirOffset * 2;
		}
		public void StopDriveShot()
		{
			CancelShooting();
		}

	//==============================================================
	// その場で発射
	//==============================================================

	//--------------------------------------------------------------
	// 射撃・タレット状態
	//-------------------------------------------------------------
		/** 左右の腕からランダムな方向に一定時間、機関銃を打ち出す */
		public void RandomShot(float duration)
		{
			if(isDead)
			{
				return;
			}
			// autoFacing keeps the body turned to the player while the arms spray in random
			// directions.
			autoFacing = true;
			skAnim.AnimationState.SetAnimation(1, "Gun/EquipGun_R_Only", false);
			skAnim.AnimationState.SetAnimation(2, "Car/EquipGun_L", false);
			skAnim.AnimationState.SetAnimation(4, "Equip/Submachinegun", false);
			shotCoroutine = StartCoroutine(RandomShotCoroutine(duration));
		}

		IEnumerator RandomShotCoroutine(float duration)
		{
			machineGunTrigger_R.StartShot();
			machineGunTrigger_L.StartShot();
			float tmpTime = 0;
			float aimChangeTime = 0;
			while(tmpTime < duration)
			{
				SetHeadDir();
				tmpTime += Time.deltaTime;
				aimChangeTime += Time.deltaTime;
				// Each time one right machine gun cool time passes, both arms get new Z angles.
				// Random.Range with int arguments excludes the maximum, so front mode gives the
				// right arm 150–299 and the left arm 240–389. Back mode gives -30–119 and 60–209.
				if(aimChangeTime >= machineGunTrigger_R.coolTime)
				{
					aimChangeTime = 0;
					if(IsBack)
					{
						aimDir_R.SetLocalEulerAnglesZ(UnityEngine.Random.Range(-30, 120));
						aimDir_L.SetLocalEulerAnglesZ(UnityEngine.Random.Range(60, 210));
					}
					else
					{
						aimDir_R.SetLocalEulerAnglesZ(UnityEngine.Random.Range(150, 300));
						aimDir_L.SetLocalEulerAnglesZ(UnityEngine.Random.Range(240, 390));
					}
				}
				yield return null;
				while(SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0())
				{
					yield return null;
				}
			}

			CancelShooting();
		}


	//--------------------------------------------------------------
	// 円状に左右の腕を回転させる
	//--------------------------------------------------------------
		/** 左右の腕を円状に回転させながら一定時間、機関銃を打ち出す */
		public void RoundShot(float roundDuration, float roundSpeed)
		{
			if(isDead)
			{
				return;
			}
			autoFacing = true;
			skAnim.AnimationState.SetAnimation(1, "Gun/EquipGun_R_Only", false);
			skAnim.AnimationState.SetAnimation(2, "Car/EquipGun_L", false);
			skAnim.AnimationState.SetAnimation(4, "Equip/Submachinegun", false);
			shotCoroutine = StartCoroutine(RoundShotCoroutine(roundDuration, roundSpeed));
		}

		IEnumerator RoundShotCoroutine(float roundDuration, float roundSpeed)
		{
			// Both arms start down in front mode or up in back mode. dir is -1 when they start up,
			// and 1 otherwise.
			if(IsBack)
			{
				aimDir_R.right = aimDir_L.right = Vector3.up;
			}
			else
			{
				aimDir_R.right = aimDir_L.right = Vector3.down;
			}

			int dir = aimDir_R.right == Vector3.up ? -1 : 1;
			yield return null;
			machineGunTrigger_R.StartShot();
			machineGunTrigger_L.StartShot();
			float tmpTime = 0;
			float preAngle = 0;

			while(tmpTime < roundDuration)
			{
				SetHeadDir();
				tmpTime += Time.deltaTime;
				// The arms rotate in opposite directions, so they sweep as mirror images.
				aimDir_R.AddEulerAnglesZ(dir * roundSpeed * Time.deltaTime);
				aimDir_L.AddEulerAnglesZ(dir * -roundSpeed * Time.deltaTime);
				float angle;
				if(IsBack)
				{
					angle = Vector3.Angle(aimDir_R.transform.right, Vector3.up);
					// dir flips once the right arm is more than 100° from its start axis and still
					// moving away. Each arm therefore swings back and forth within about 100° of
					// that axis. preAngle starts at 0, so the first frame always counts as rising.
					if(angle - preAngle > 0 && angle > 100)
					{
						dir *= -1;
					}
				}
				else
				{
					angle = Vector3.Angle(aimDir_R.transform.right, Vector3.down);
					if(angle - preAngle > 0 && angle > 100)
					{
						dir *= -1;
					}
				}
				preAngle = angle;    
				yield return null;
				while(SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0())
				{
					yield return null;
				}
			}
			CancelShooting();
		}



		void SetHeadDir()
		{
			// Gaze offset is the head-to-player direction scaled by headDirOffset. Positive z is
			// clamped to 0, world z maps to local y, and x is multiplied by ScaleX so the gaze
			// follows the mirrored skeleton. Example: player straight to the left, offset 0.3,
			// ScaleX -1 gives local x = 0.3.
			Vector3 offsetDir = (player.center.position - head.position).normalized * headDirOffset;
			if(offsetDir.z > 0)
			{
				offsetDir.z = 0;
			}
			headDir.localPosition = new Vector3(skAnim.skeleton.ScaleX * offsetDir.x, offsetDir.z, 0);
		}

	//==============================================================
	// その他
	//==============================================================

		protected void Aim(Transform aimDirection, Transform aimArm, EnemyGunTrigger trigger, bool prediction, float aimSpeed = 5)
		{
			Vector3 target;
			Camera cam = SingletonMonoBehaviour<CameraManager>.Inst.Camera;
			Vector3 shotPosition = cam.WorldToScreenPoint(aimArm.position);
			Vector3 shotPointPosition = cam.WorldToScreenPoint(trigger.shotPoint.position);
			if(prediction)
			{
				target = cam.WorldToScreenPoint(Utils.GetLinePredictionPos(aimArm.position, player.center.position, player.GetVelocity(), trigger.GetSpeed()));
			}
			else
			{
				target = cam.WorldToScreenPoint(player.center.position);
			}
		
			//プレイヤーが近いときは、プレイヤーの位置に腕を向ける
			if(Vector3.Distance(player.center.position, trigger.shotPoint.position) < aimLimitDistance)
			{
				// Close to the player, the arm snaps at the target from the arm pivot, with no
				// flip or vertical limits.
				aimDirection.right = target - shotPosition;
				return;
			}

			// This works out to target minus the shot point, so the direction is measured from the
			// muzzle and not from the arm pivot.
			Vector3 targetDir = target - shotPosition - (shotPointPosition - shotPosition);

			//しきい角より上に向くとき、腕の左右を反転させる
			Vector3 fixedDirection = IsBack ? Vector3.up : Vector3.down;
			// When the arm is more than aimAngleLimit from straight down (front) or straight up
			// (back), the skeleton flips toward the target's x side.
			if(Vector3.Angle(aimDirection.right, fixedDirection) > aimAngleLimit)
			{
				skAnim.skeleton.ScaleX = Mathf.Sign(targetDir.x);
			}
			//プレイヤーが対象位置より逆条件が起きた場合は、武器を正面に向ける
			if(!IsBack && targetDir.y > 0 || IsBack && targetDir.y < 0)
			{
				skAnim.skeleton.ScaleX = Mathf.Sign(player.transform.position.x - transform.position.x);
				targetDir.y = 0;
			}

			// Converts x into the mirrored skeleton's frame so that RotateTowards works in the
			// arm's own space.
			targetDir.x *= skAnim.skeleton.ScaleX;

			Vector3 newDir = Vector3.RotateTowards(aimDirection.right, targetDir, aimSpeed * Time.deltaTime, 1);
			aimDirection.right = newDir;
		}

		/** 射撃状態を終了する */
		public void CancelShooting()
		{
			// Also used as the normal end of every attack coroutine. FixedForward is zeroed to
			// undo StartDriveShot. Fire tracks 5 and 6 and track 3 are left alone.
			this.StopCoroutineNullOK(shotCoroutine);
			shotCoroutine = null;
			dangoTrigger.FixedForward = kakukakuTrigger.FixedForward = Vector3.zero;
			kakukakuTrigger.CancelShooting();
			kakukakuHomingTrigger.CancelShooting();
			machineGunTrigger_R.CancelShooting();
			machineGunTrigger_L.CancelShooting();
			dangoTrigger.CancelShooting();
			missileTrigger.CancelShooting();
			autoFacing = false;
			aimDir_R.right = defaultDir_R;
			aimDir_L.right = defaultDir_L;
			skAnim.AnimationState.SetEmptyAnimation(1, 0);
			skAnim.AnimationState.SetEmptyAnimation(2, 0);
			skAnim.AnimationState.SetEmptyAnimation(4, 0);
			skAnim.AnimationState.SetEmptyAnimation(8, 0);
		}


	//==============================================================
	// 死んだとき・死亡処理
	//==============================================================
		public override void OnDead()
		{
			base.OnDead();
			headDir.gameObject.SetActive(false);
			autoFacing = false;
			CancelShooting();
		}

		/** 攻撃中かどうか */
		public bool IsShooting()
		{
			return null != shotCoroutine;
		}

		/// <summary>
		/// Left machine gun shots replay "Car/Fire_L" on track 6. Every other trigger replays
		/// "Gun/Fire" on track 5, and all of them except the right machine gun also add recoil.
		/// </summary>
		public void OnAttack(EnemyGunTrigger trigger)
		{
			if(trigger == machineGunTrigger_L)
			{
				if(null == fireL)
				{
					fireL = skAnim.AnimationState.SetAnimation(6, "Car/Fire_L", false);
				}
				fireL.TrackTime = 0;
				return;
			}

			if(null == fireR)
			{
				fireR = skAnim.AnimationState.SetAnimation(5, "Gun/Fire", false);
			}
			fireR.TrackTime = 0;

			if(trigger != machineGunTrigger_R)
			{
				Recoil();
			}
		}

	//==============================================================
	// 反動反動反動反動反動反動反動反動反動反動反動反動反動反動反動反動反動反動反動反動反動反動反動反動反動反動反動反動反動反動
	//==============================================================

		void Recoil()
		{
			// The kick pushes opposite to the right arm's current direction.
			var force = -aimDir_R.right;
			recoilShake.Recoil(force, recoilPower, recoilDuration);
		}

		/// <summary>
		/// Sets the shared flag whatever the trigger, which ends the homing and missile loops.
		/// </summary>
		public void OnAttackEnd(EnemyGunTrigger trigger)
		{
			IsOnAttackEndCalled = true;
		}
	}
}
