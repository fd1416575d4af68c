/*
 * Runs the boss's two rush attacks as coroutines. Dash picks a random reachable point nearby and
 * rushes there, forward or backward. Charge winds up and then rushes at where the player is
 * predicted to be. Both write destination and dashDir before movement starts, and
 * IsReachDestination reads them to end the rush on arrival or overshoot; a wall hit also ends it.
 * DashEffectStart and DashEffectEnd bracket each rush with trail, particle and booster effects.
 * CancelDash stops the running coroutine and tears those effects down.
 */
using System.Collections;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Alvimex
{
	public class LastBossDash : MonoBehaviour
	{
		[SerializeField]
		private SkeletonAnimation skAnim;

		[SerializeField]
		private EffectDefine dashEffect;

		[SerializeField]
		private EffectDefine backDashEffect;

		[SerializeField]
		private float dashableAngle;

		[SerializeField]
		private float dashSpeed;

		[SerializeField]
		private float dashDistanceMin;

		[SerializeField]
		private float dashDistanceMax;

		[SerializeField]
		private float stopDistance;

		[SerializeField]
		private float backDashSpeed;

		[SerializeField]
		private ParticleSystem dashAirParticle;

		[SerializeField]
		private EnemyLastBossHomingTrigger homingGunTrigger;

		[SerializeField]
		private LastBossBooster booster;

		[SerializeField]
		private WaitPair dashWait;

		[SerializeField]
		private float dashEffectEndDelay;

		[SerializeField]
		private TouchDamage touchDamage;

		[Header("Charge")]
		[SerializeField]
		private EffectDefine chargeStartEffect;

		[SerializeField]
		private EffectDefine chargeEffect;

		[SerializeField]
		private float chargeSpeed;

		[SerializeField]
		private float chargeStartDuration;

		[SerializeField]
		private WaitPair chargeWait;

		[SerializeField]
		private ParticleSystem chargeEyeFlash;

		[SerializeField]
		private EnemyProjectile chargeRayProjectile;

		[Header("Ghost")]
		[SerializeField]
		private TrailRenderer ghost;

		[SerializeField]
		private Vector3 NEGhostPos;

		[SerializeField]
		private Vector3 SEGhostPos;

		[SerializeField]
		private float dashCubeCastSize = 4f;

		private LastBoss lastBoss;

		private Coroutine coroutine;

		private KdCharacterMovement movement;

		private TopDownController3D controller;

		private Player player;

		private Vector3 destination;

		private Vector3 dashDir;

		private WaitForSeconds dashEffectEndDelayWait;

		public bool IsDashing { get; set; }

		private void Awake()
		{
			player = SingletonMonoBehaviour<PlayingManager>.Inst.Player;
			lastBoss = GetComponent<LastBoss>();
			movement = GetComponent<KdCharacterMovement>();
			controller = GetComponent<TopDownController3D>();
			// The wait object is built once and reused by every rush, so changing
			// dashEffectEndDelay after Awake has no effect.
			dashEffectEndDelayWait = new WaitForSeconds(dashEffectEndDelay);
			if (SingletonMonoBehaviour<GameManager>.Inst.IsEasy())
			{
				// Easy mode cuts charge speed to three quarters. Because SetChargeDestination
				// divides by chargeSpeed, this also lengthens its lead on the player.
				chargeSpeed *= 0.75f;
			}
		}

		public Coroutine Dash()
		{
			IsDashing = true;
			// The handle is kept so CancelDash can stop it. It is also returned, so a caller can
			// yield on the whole dash, cooldown included.
			coroutine = StartCoroutine(DashCoroutine());
			return coroutine;
		}

		private IEnumerator DashCoroutine()
		{
			lastBoss.FaceToPlayer();
			lastBoss.SetFunnelIdle(DirEnumEx.Normalize(lastBoss.GetDir4()));
			TrackEntry t = skAnim.AnimationState.SetAnimation(0, lastBoss.GetDir4Str() + "/DashReady", false);
			yield return new WaitUntil(() => t.IsComplete);
			// Contact damage stays off from the start of the rush until the end-effect delay has
			// passed.
			touchDamage.enabled = false;
			SetDashDestination();
			// A forward dash goes the same horizontal way the boss faces. For example, facing 1
			// with a negative dashDir.x gives a back dash at backDashSpeed.
			bool isForward = Mathf.Sign(dashDir.x) == lastBoss.GetDir();
			// If GetToPlayerDirZ returns 1 the animations use NE, and any other value uses SE.
			Dir4 lastBossDir4 = ((lastBoss.GetToPlayerDirZ() != 1) ? Dir4.SE : Dir4.NE);
			string dashAnimation = DirEnumEx.FastToString(lastBossDir4) + (isForward ? "/Dash" : "/BackDash");
			movement.MovementSpeed = (isForward ? dashSpeed : backDashSpeed);
			movement.SetMovement(new Vector2(dashDir.x, dashDir.z));
			// The homing gun's shot point faces against the dash when the boss moves forward and
			// along it on a back dash.
			homingGunTrigger.shotPoint.right = (isForward ? -1 : 1) * dashDir;
			// Easy mode skips the homing shots during a dash.
			if (!SingletonMonoBehaviour<GameManager>.Inst.IsEasy())
			{
				homingGunTrigger.StartShot();
			}
			DashEffectStart(dashDir, isForward, lastBossDir4, isCharge: false);
			lastBoss.SetFunnelIdle(DirEnumEx.Normalize(lastBossDir4));
			// Appending "ing" turns, for example, NE/Dash into the looping NE/Dashing animation.
			t = skAnim.AnimationState.SetAnimation(0, dashAnimation + "ing", loop: true);
			t.MixDuration = 0.1f;
			// A wall contact also ends the wait, so a blocked dash cannot stall here.
			yield return new WaitUntil(() => IsReachDestination() || controller.CollidingSides());
			movement.StopMovement();
			IsDashing = false;
			FadeOutTrail(0.5f);
			yield return dashEffectEndDelayWait;
			touchDamage.enabled = true;
			DashEffectEnd();
			// The returned coroutine finishes only after this cooldown.
			yield return dashWait.CooldownWait;
		}

		public Coroutine Charge()
		{
			IsDashing = true;
			coroutine = StartCoroutine(ChargeCoroutine());
			return coroutine;
		}

		private IEnumerator ChargeCoroutine()
		{
			lastBoss.FaceToPlayer();
			Dir4 dir = ((lastBoss.GetToPlayerDirZ() != 1) ? Dir4.SE : Dir4.NE);
			lastBoss.SetFunnelIdle(DirEnumEx.Normalize(dir));
			chargeStartEffect.Play();
			SingletonMonoBehaviour<CameraManager>.Inst.ForceShake(1f, chargeStartDuration);
			TrackEntry t = skAnim.AnimationState.SetAnimation(0, DirEnumEx.FastToString(dir) + "/ChargeStart", loop: false);
			yield return new WaitUntil(() => t.IsComplete);
			skAnim.AnimationState.SetAnimation(0, DirEnumEx.FastToString(dir) + "/Charging", loop: true);
			chargeEyeFlash.Play();
			chargeEyeFlash.transform.localPosition = ((dir == Dir4.NE) ? new Vector3(0f, 0f, 0.2f) : new Vector3(0f, 0.2f, -0.2f));
			// DelayWait is the time spent charging before the rush begins.
			yield return chargeWait.DelayWait;
			EnableChargeProjectile();
			// Facing and destination are taken again after the wind-up, so the rush aims at the
			// player's position at that moment.
			lastBoss.FaceToPlayer();
			SetChargeDestination();
			// Here dashDir is not normalized. IsReachDestination uses it only in the sign of a dot
			// product, so its length does not matter there.
			dashDir = destination - base.transform.GetXZPosition();
			movement.MovementSpeed = chargeSpeed;
			movement.SetMovement(new Vector2(dashDir.x, dashDir.z));
			chargeStartEffect.Stop();
			// The direction is recomputed because the boss has just turned toward the player
			// again.
			dir = ((lastBoss.GetToPlayerDirZ() != 1) ? Dir4.SE : Dir4.NE);
			DashEffectStart(dashDir, isForward: true, dir, isCharge: true);
			skAnim.AnimationState.SetAnimation(0, DirEnumEx.FastToString(dir) + "/ChargeDashing", loop: true);
			lastBoss.SetFunnelIdle(DirEnumEx.Normalize(dir));
			yield return new WaitUntil(() => IsReachDestination() || controller.CollidingSides());
			movement.StopMovement();
			IsDashing = false;
			t = skAnim.AnimationState.SetAnimation(0, DirEnumEx.FastToString(dir) + "/ChargeEnd", loop: false);
			FadeOutTrail(0.8f);
			yield return dashEffectEndDelayWait;
			DashEffectEnd();
			// Idle starts only once ChargeEnd has finished, which can happen before or after the
			// effect delay.
			yield return new WaitUntil(() => t.IsComplete);
			skAnim.AnimationState.SetAnimation(0, DirEnumEx.FastToString(dir) + "/Idle", loop: true);
			yield return chargeWait.CooldownWait;
			// The charge ray stays active through the whole cooldown and is hidden only at the
			// very end.
			chargeRayProjectile.gameObject.SetActive(false);
		}

		private void DashEffectStart(Vector3 dir, bool isForward, Dir4 dir4, bool isCharge)
		{
			ghost.gameObject.SetActive(true);
			ghost.startColor = (ghost.endColor = Color.white);
			ghost.Clear();
			Vector3 localPosition = SEGhostPos;
			// The NE ghost offset is used for a forward dash facing NE or a back dash facing SE.
			// Every other case uses the SE offset.
			if (dir4 == Dir4.NE && isForward || dir4 == Dir4.SE && !isForward)
			{
				localPosition = NEGhostPos;
			}
			// X is mirrored by the sign of the dash, so a dash toward negative X flips the offset.
			localPosition.x *= Mathf.Sign(dir.x);
			ghost.transform.localPosition = localPosition;
			if (isCharge)
			{
				chargeEffect.Play(lastBoss.center.position, -dir);
			}
			else if (isForward)
			{
				dashEffect.Play(lastBoss.center.position, -dir);
			}
			else
			{
				// The back-dash effect sits at the boss's root position with a fixed forward
				// orientation, not at its center along the dash.
				backDashEffect.Play(base.transform.position, Vector3.forward);
			}
			dashAirParticle.transform.forward = dir;
			dashAirParticle.Play();
			booster.Play(dir);
		}

		private void EnableChargeProjectile()
		{
			chargeRayProjectile.gameObject.SetActive(true);
			chargeRayProjectile.Shot();
		}

		private void DashEffectEnd()
		{
			dashAirParticle.Stop();
			booster.Stop();
		}

		private void FadeOutTrail(float duration)
		{
			// Tweens the trail from white to transparent. SetLink binds the tween to this
			// GameObject so the tween dies with it.
			DOVirtual.Color(Color.white, Color.clear, duration, delegate(Color c)
			{
				ghost.startColor = (ghost.endColor = c);
			}).SetLink(base.gameObject);
		}

		private void SetDashDestination()
		{
			Vector3 other = base.transform.GetXZPosition();
			destination = Vector3.zero;
			// Makes up to fifty random tries at a point between dashDistanceMin and
			// dashDistanceMax away. The first point that is inside the room and dashable wins. If
			// every try fails, destination stays at the world origin.
			for (int i = 0; i < 50; i++)
			{
				float magnitude = Random.Range(dashDistanceMin, dashDistanceMax);
				Vector3 pos = other + Utils.GetInsideUnitCircle().normalized * magnitude;
				if (!(SingletonMonoBehaviour<PlayingManager>.Inst.Room.IsOutsideRoom(pos) || !IsDashable(pos)))
				{
					destination = pos;
					break;
				}
			}
			dashDir = (destination - base.transform.GetXZPosition()).normalized;
		}

		private bool IsDashable(Vector3 pos)
		{
			// Measures the angle from world +Z. With a dashableAngle of 30, only paths between 30
			// and 150 degrees pass, which rules out paths close to straight along Z.
			float angle = Vector3.Angle(pos - base.transform.position, Vector3.forward);
			// A box with half-extents of dashCubeCastSize is swept toward the target, and the path
			// fails if the box hits anything on the player-hittable layers.
			if (angle > dashableAngle && angle < 180f - dashableAngle && !Physics.BoxCast(base.transform.position, Vector3.one * dashCubeCastSize, pos - base.transform.GetXZPosition(), Quaternion.identity, Vector3.Distance(base.transform.position, pos), (int)LayerMasks.playerHittableMask))
			{
				return true;
			}
			return false;
		}

		private void SetChargeDestination()
		{
			destination = player.transform.GetXZPosition();
			// This is the time the charge needs to cover the gap, and the player's velocity times
			// that time gives the lead. For example, distance 10 at chargeSpeed 20 gives 0.5, so a
			// player velocity of 4 shifts the target by 2 units.
			float d = Vector3.Distance(base.transform.position, destination) / chargeSpeed;
			destination += d * player.GetVelocity();
		}

		private bool IsReachDestination()
		{
			// The rush counts as arrived within stopDistance. It also counts as arrived once the
			// remaining vector points against dashDir, which means the boss has passed the target.
			if (!(Vector3.Distance(base.transform.position, destination) <= stopDistance))
			{
				return Vector3.Dot(dashDir, destination - base.transform.GetXZPosition()) < 0f;
			}
			return true;
		}

		public void CancelDash()
		{
			// The handle is null if no rush has started yet.
			this.StopCoroutineNullOK(coroutine);
			chargeEyeFlash.Stop();
			ghost.gameObject.SetActive(false);
			chargeRayProjectile.gameObject.SetActive(false);
			IsDashing = false;
			homingGunTrigger.CancelShooting();
			DashEffectEnd();
			chargeStartEffect.Stop();
		}
	}
}
