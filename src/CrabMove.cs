/*
 * Side-to-side walking run by a small state machine. Stop counts a random pause while movement is
 * enabled, Move walks toward a target x, and Dead ends it. A walk ends only when a MoveEnd1 or
 * MoveEnd2 Spine event arrives after the target is reached, and then the matching stop animation
 * plays. CrabBoss drives it through ToggleMove, ForceStop, IsStop and OnDead.
 */
using System.Collections;
using MonsterLove.StateMachine;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Alvimex
{
	public class CrabMove : MonoBehaviour
	{
		[SerializeField]
		float moveDistance = default;
		[SerializeField]
		float moveSpeed = default;
		[SerializeField]
		AudioClip moveClip = default;
		[SerializeField]
		SkeletonAnimation skAnim = default;
		[SerializeField]
		float stopDurationMin = default;
		[SerializeField]
		float stopDurationMax = default;

		Spine.Animation moveStopAnim;
		bool moveStop;
		bool isReached;
		int movePos;

		StateMachine<CrabMoveStates, Driver> fsm;

		bool moveEnabled;
		float stopTime;
		float nextMoveTime;

		void Awake()
		{
			this.fsm = new StateMachine<CrabMoveStates, Driver>(this);
			this.fsm.ChangeState(CrabMoveStates.Stop);
			this.moveEnabled = false;
			this.skAnim.AnimationState.Event += this.OnEvent;
		}

		void Update()
		{
			this.fsm.Driver.Update.Invoke();
		}

		void Stop_Enter()
		{
			this.stopTime = 0;
			// A new pause length is drawn each time Stop is entered.
			this.nextMoveTime = UnityEngine.Random.Range(this.stopDurationMin, this.stopDurationMax);
		}

		void Stop_Update()
		{
			// While movement is disabled the timer is paused, not reset.
			if (!this.moveEnabled)
			{
				return;
			}
			this.stopTime += Time.deltaTime;
			if (this.stopTime >= this.nextMoveTime)
			{
				this.fsm.ChangeState(CrabMoveStates.Move);
			}
		}

		IEnumerator Move_Enter()
		{
			// Alternates targets: from a side it returns to 0, and from 0 it takes
			// Utils.GetRandomDir(). With moveDistance 4 and a result of -1, the target x is -4.
			this.movePos = this.movePos != 0 ? 0 : Utils.GetRandomDir();
			var toX = this.moveDistance * this.movePos;
			var dir = Mathf.Sign(toX - this.transform.position.x);
			this.skAnim.AnimationState.SetAnimation(0, "Move", true);
			this.moveStop = false;
			this.isReached = false;
			// Reaching toX only sets isReached; the loop ends when OnEvent sets moveStop at the
			// next step-end event, so the crab can pass toX before stopping.
			while (!this.moveStop)
			{
				this.transform.Translate(dir * Vector3.right * this.moveSpeed * Time.deltaTime, Space.World);
				if ((dir == 1 && this.transform.position.x >= toX)
					|| (dir == -1 && this.transform.position.x <= toX))
				{
					this.isReached = true;
				}
				// Past 9.3 in either direction, x is clamped to 9.2 and the walk ends without
				// waiting for an end event.
				if (Mathf.Abs(this.transform.position.x) > 9.3f)
				{
					this.transform.SetPositionX(Mathf.Clamp(this.transform.position.x, -9.2f, 9.2f));
					break;
				}
				yield return null;
				// Holds while TimeManager reports a zero time scale, so the walk does not resume
				// early.
				while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0())
				{
					yield return null;
				}
			}
			var t = this.skAnim.AnimationState.SetAnimation(0, this.moveStopAnim, false);
			// Also goes on if the track has no animation, since moveStopAnim is unset until an end
			// event has fired.
			yield return new WaitUntil(() => t.IsComplete || t.Animation == null);
			this.skAnim.AnimationState.SetAnimation(0, "Idle", true);
			this.fsm.ChangeState(CrabMoveStates.Stop);
		}

		void Dead_Enter()
		{
		}

		public void OnDead()
		{
			this.fsm.ChangeState(CrabMoveStates.Dead);
			this.fsm.isLocked = true;
		}

		public void ToggleMove(bool toggle)
		{
			this.moveEnabled = toggle;
		}

		public bool IsStop()
		{
			return this.fsm.State == CrabMoveStates.Stop;
		}

		public void ForceStop()
		{
			this.fsm.ChangeState(CrabMoveStates.Stop);
		}

		protected virtual void OnEvent(TrackEntry trackEntry, Spine.Event e)
		{
			if (e.Data.Name == "MoveLand")
			{
				SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(this.moveClip);
				SingletonMonoBehaviour<CameraManager>.Inst.Shake(ShakeType.VeryLow);
			}
			else if (e.Data.Name == "MoveEnd1")
			{
				if (this.isReached)
				{
					this.moveStop = true;
					this.moveStopAnim = this.skAnim.skeleton.Data.FindAnimation("MoveStop1");
				}
			}
			else if (e.Data.Name == "MoveEnd2")
			{
				if (this.isReached)
				{
					this.moveStop = true;
					this.moveStopAnim = this.skAnim.skeleton.Data.FindAnimation("MoveStop2");
				}
			}
		}
	}
}
