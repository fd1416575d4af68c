/*
 * Runs a ball-and-chain enemy. In Move, a LineRenderer chain grows from shotPoint up to
 * chainLength and the ball is kept at its tip every frame, while a swing animation is layered over
 * the walk. A parry sends the enemy to Stun, which hides the ball and chain; going back to Move
 * resets the chain to zero length so it grows out again. The animation events MoveStart and
 * MoveEnd switch IsMoveToPlayer on and off, and DeadBlow adds the death knockback. Revive plays
 * its animation with touch damage off, then resumes Move.
 */
using Spine;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;


namespace Alvimex
{
	public class MorningStar : Enemy
	{
        #region Inspector
        [SerializeField]
		LineRenderer chain;
		[SerializeField]
		MorningStarBall ball;
		[SerializeField]
		Transform shotPoint;
		[SerializeField]
		float initExpandSpeed;
		[SerializeField]
		float chainLength;
		[SerializeField]
		bool isMidBoss;
        [SerializeField]
        float strongSpeed;
        [SerializeField]
        BlownObject blowObjectPrefab;
        [SerializeField]
        Sprite blowSprite;
        [SerializeField]
        float stunDuration;
        [SerializeField]
        float swingTimeScale = 1f;
        protected float deadForce = 10f;
        protected float deadImpactFallOff = 5f;
        [SerializeField, Header("MidBoss")]
		GameObject touchDamage;
		#endregion

        int tmpDir;
		float realLength;
		bool inited; //사슬이 Full인지 체크
		/// <summary>
		/// Counts Move_Update calls since Move_Enter; the ball is shown only on the second call.
		/// </summary>
		int frameCount;

		#region Unity Events
		protected override void Awake()
		{
			base.Awake();

			realLength = 0;
			chain.enabled = false;
			ball.Roboko = this;
			ball.gameObject.SetActive(false);

			PathFindType = PathFindTypes.CurrentPos;
		}

		#endregion

		IEnumerator Init_Enter()
		{
            if (isMidBoss)
            {
                CharacterMovement.MovementSpeed = strongSpeed;
            }

			// 스킨 세팅
			skAnim.SetSkinAndApply(skAnim.skeleton.Data.FindSkin(isMidBoss ? "Lv2" : "Lv1"));

            // 플레이어를 바라보게 처리
            FaceToPlayer();

			skAnim.AnimationState.Event += OnEvent;

            skAnim.AnimationState.SetAnimation(0, "Idle", loop: true);
			yield return new WaitForSeconds(Random.Range(0f, 0.5f));

			fsm.ChangeState(EnemyStates.Move);
		}

		void Move_Enter()
		{
			// Track 1 layers the swing over the Move or MoveBack walk on track 0, starting 0.1 s
			// into the clip.
			TrackEntry swingEntry = skAnim.AnimationState.SetAnimation(1, "Swing", loop: true);
			swingEntry.TrackTime = 0.1f;
			swingEntry.TimeScale = swingTimeScale;

			// A tmpDir of 0 matches neither +1 nor -1, which forces SetMove to pick a walk
			// animation on the first update.
			tmpDir = 0;
			frameCount = 0;
			realLength = 0f;
			inited = false;
			chain.enabled = true;
			// Both ends start at the ball, so the chain begins at zero length.
			chain.SetPosition(0, ball.transform.position);
			chain.SetPosition(1, ball.transform.position);
		}

		void Move_Update()
		{
			// By the second update the ball has already been placed at the chain tip once, so it
			// appears in place.
			if (frameCount == 1)
				// 적용되는 턴에 packball active true
				ball.gameObject.SetActive(true);
			frameCount++;

			var shotPos = Utils.GetCameraPoint(shotPoint.position, Consts.defaultYPlane);
			chain.SetPosition(0, shotPos);

			// Both points are projected onto defaultYPlane, so the chain points along shotPoint's
			// right axis as seen on that plane.
			var dirPos = Utils.GetCameraPoint(shotPoint.position + shotPoint.right * 10f, Consts.defaultYPlane);
			var dir = (dirPos - shotPos).normalized;

			SetMove();

			if (inited == false)
			{
				// For example, with initExpandSpeed 10 and chainLength 3, the chain reaches full
				// length after 0.3 s and is then clamped.
				realLength += initExpandSpeed * Time.deltaTime;
				if (realLength >= chainLength)
				{
					realLength = chainLength;
					inited = true;
				}
			}

			chain.SetPosition(1, shotPos + dir * realLength);

			ball.transform.position = chain.GetPosition(1);
		}

		void SetMove()
		{
			var sign = player.transform.position.x > transform.position.x ? 1 : -1;
			// localDir is +1 when the facing matches the side the player is on, which selects
			// Move; otherwise MoveBack plays. The animation restarts only when this value changes.
			var localDir = sign * GetDir();
			if (localDir != tmpDir)
			{
				if (localDir == 1)
					skAnim.AnimationState.SetAnimation(0, "Move", loop: true);
				else
					skAnim.AnimationState.SetAnimation(0, "MoveBack", loop: true);

				tmpDir = localDir;
			}
		}

		public void OnParried()
		{
			fsm.ChangeState(EnemyStates.Stun);
		}

		IEnumerator Stun_Enter()
		{
			FaceToPlayer();

			ball.gameObject.SetActive(false);
			chain.enabled = false; //사슬끊어짐
			skAnim.AnimationState.SetAnimation(0, "Parried", loop: false);
			// An empty animation with zero mix removes the swing on track 1 immediately.
			skAnim.AnimationState.SetEmptyAnimation(1, 0);
			IsMoveToPlayer = false;
			yield return new WaitForSeconds(stunDuration);
			// Move_Enter re-enables the chain and grows it again from zero.
			fsm.ChangeState(EnemyStates.Move);
		}

		protected virtual void OnEvent(TrackEntry trackEntry, Spine.Event e)
		{
			//파훼 모션
			if (e.Data.Name == "DeadBlow")
			{
				Controller.ImpactFalloff = deadImpactFallOff;
				Controller.Impact(GetDamageDir(), deadForce);
			}
			else if (e.Data.Name == "MoveStart")
				IsMoveToPlayer = true;
			else if (e.Data.Name == "MoveEnd")
				IsMoveToPlayer = false;
		}

		void Dead_Enter()
		{
			FaceToPlayer();
			chain.gameObject.SetActive(false); //사슬끊어짐
			ball.gameObject.SetActive(false);
			skAnim.AnimationState.SetAnimation(0, "Dead", loop: false);
			skAnim.AnimationState.SetEmptyAnimation(1, 0);
			// Stops any remaining movement while the death animation plays.
			Controller.SetMovement(Vector3.zero);

			// Only the non-mid-boss version spawns the blown pieces.
			if (!isMidBoss)
			{
				var blown = Instantiate(blowObjectPrefab, center.position, Quaternion.identity, transform.parent);
				blown.Blow(blowSprite, GetDamageDir());
			}
		}

		IEnumerator Revive_Enter()
		{
			IsMoveToPlayer = false;

			// Touch damage is off while the Revive animation plays and comes back once it
			// completes.
			touchDamage.SetActive(false);
			TrackEntry tempEntry = skAnim.AnimationState.SetAnimation(0, "Revive", loop: false);
			yield return new WaitUntil(() => tempEntry.IsComplete);
			touchDamage.SetActive(true);
			// Dead deactivated the chain's object, so it is reactivated here before Move_Enter
			// enables the renderer.
			chain.gameObject.SetActive(true);
			skAnim.AnimationState.SetAnimation(0, "Idle", loop: true);
			fsm.ChangeState(EnemyStates.Move);
		}
	}
}
