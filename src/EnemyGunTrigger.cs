/*
 * Base component for enemy weapons: StartShot sets a flag for the charge particle and runs the
 * virtual Shot coroutine, which subclasses override to time and spawn projectiles. The shared
 * tools work as a chain: CalcShotVector projects the muzzle onto a height plane and sets
 * ShotPosition and ShotForward. PlayMuzzleFlash and PlayLightEffect play effects at that point,
 * and SpawnBullet takes a projectile from the enemy-attack pool, aimed along ShotForward.
 * LateUpdate keeps the charge particle on the recomputed muzzle while it plays. CancelShooting
 * stops the coroutine and hides the charge and light effects.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    //エネミーガン発射トリガー
    public class EnemyGunTrigger : MonoBehaviour
    {
		//スポーンさせたい場所
		public Transform shotPoint;

		//スポーンさせるオブジェクト
		public Transform bulletPrefab;

		//発射時のエフェクト、音
		public EffectDefine shotEffect;

		//発射するスピード
		public float bulletSpeed;

		//発射までのディレイ
		public float startDelay;

		//発射後のディレイ
		public float endDelay;

		//発射後のクールタイム
		public float coolTime;

		//発射反応
		public IAttackReaction attackReaction;

		//Ray判定時にオフセットを持たせるか
		public bool useRayOffset;

		//ライトエフェクト
		public LightEffect lightEffect;

		//ライトエフェクトの位置を合わせるか
		public bool syncLightEffectPos;

		/// <summary>
		/// -1 acts as a sentinel that makes GetYPlane fall back to Consts.defaultYPlane, so -1
		/// itself can't be used as a plane height.
		/// </summary>
		public float yPlane = -1;

		public Vector3 ShotPosition { get; protected set; }

		public Vector3 ShotForward { get; protected set; }

		//射撃中のガンエフェクト
		public ParticleSystem chargeParticle;

		//射撃時の音をランダムようにするかどうか
		public bool useRandomPitch;

		//コルーチン
		protected Coroutine coroutine;

		//屋タイマーのキャッシュ
		protected WaitForSeconds startDelayWait;
		protected WaitForSeconds endDelayWait;
		protected WaitForSeconds coolTimeWait;

		protected virtual void Awake()
		{

		}

		protected void Start()
		{
			CreateWait();
		}

		public virtual void CreateWait()
		{
			// Each wait is built only for a positive time; with 0 the field stays null and
			// subclasses skip the yield, so no frame is spent. The waits are cached in Start, so
			// later changes to the delay fields take effect only when CreateWait runs again.
			if (startDelay > 0) startDelayWait = new WaitForSeconds(startDelay);
			if (endDelay > 0) endDelayWait = new WaitForSeconds(endDelay);
			if (coolTime > 0) coolTimeWait = new WaitForSeconds(coolTime);
		}

		public Coroutine StartShot()
        {
			// The next LateUpdate consumes this flag and activates the charge particle's object
			// once.
			needChargeActivate = true;
			coroutine = StartCoroutine(Shot());
            return coroutine;
        }

        protected virtual void Update()
        {
        }

		bool needChargeActivate;

		protected virtual void LateUpdate()
        {
            if (chargeParticle != null)
            {
                if (needChargeActivate)
                {
                    needChargeActivate = false;
                    chargeParticle.gameObject.SetActive(true);
                }

				// While the particle plays, the shot vector is recomputed every frame so the
				// effect follows the muzzle; this also overwrites ShotPosition and ShotForward.
				if (chargeParticle.isPlaying)
                {
					CalcShotVector();
					chargeParticle.transform.position = ShotPosition;
					chargeParticle.transform.forward = ShotForward;
				}
			}
        }

		protected virtual IEnumerator Shot()
		{
			yield return null;
		}

        public float GetYPlane()
        {
			if (yPlane != -1) return yPlane;
			return Consts.defaultYPlane;
        }

		public Vector3 FixedForward { get;  set; } = Vector3.zero;

		public virtual void CalcShotVector()
        {
			ShotPosition = Utils.GetCameraPoint(shotPoint.position, GetYPlane());
			
			// Vector3.zero means no fixed direction; any other value replaces the aim derived from
			// shotPoint.
			if(FixedForward == Vector3.zero)
            {
				ShotForward = GetBulletForward(ShotPosition);
			}
            else
            {
				ShotForward = FixedForward;
			}
		}

		public float Volume { get; set; } = 1;

		protected virtual void PlayMuzzleFlash()
        {
			if (shotEffect == null) return;
			// With useRandomPitch the pitch is drawn from 0.8 to 1.2, otherwise it is 1.
			shotEffect.Play(ShotPosition, ShotForward, Volume, useRandomPitch ? Random.Range(0.8f, 1.2f) : 1);
		}

		protected Transform SpawnBullet()
		{
			// The rotation looks along ShotForward, so ShotPosition and ShotForward must be set
			// before this call.
			var bullet = Pool.EnemyAttacks.Spawn(bulletPrefab, ShotPosition, Quaternion.LookRotation(ShotForward));
			return bullet;
		}

		public Vector3 GetBulletForward(Vector3 startPos)
		{
			//弾道の計算
			var dest = Utils.GetCameraPoint(shotPoint.position + shotPoint.right * 10, GetYPlane());
			// Both ends are projected onto the same plane, and the far end lies 10 units along
			// shotPoint.right, so the muzzle's local right axis acts as the barrel direction.
			return (dest - startPos).normalized;
		}

		public virtual float GetSpeed()
		{
			return bulletSpeed;
		}

		public virtual void PlayLightEffect()
        {
			if (syncLightEffectPos)
            {
				lightEffect.transform.position = ShotPosition;	
			}
			lightEffect?.ManualStart();
		}

		public virtual void CancelShooting()
        {
			this.StopCoroutineNullOK(coroutine);
			// Clearing the flag keeps a pending LateUpdate from showing the charge particle again
			// after the cancel.
			needChargeActivate = false;
			if (chargeParticle != null) chargeParticle.gameObject.SetActive(false);
			lightEffect?.gameObject.SetActive(false);
		}

		public Vector3 GetRayOffset()
        {
			// Returns zero when disabled; otherwise it returns the trigger's position shifted
			// vertically by Consts.defaultYPlane, which projectiles receive as a ray origin.
			if (!useRayOffset) return Vector3.zero;
            return transform.position + Vector3.up * Consts.defaultYPlane;
        }
    }
}
