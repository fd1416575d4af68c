/*
 * Drives the driver rider. Its knife actions run only on strong, non-easy difficulty, and each
 * public call returns early otherwise. Stand tweens the driver out by standPos and Sit tweens it
 * back to defaultPos. StartThrow waits for the Spine "CatchKnife" event, then replays "Car/Throw"
 * every throwCooldown. Each "Throw" event fires the knife trigger. While throwable, Update faces
 * the player.
 */
namespace Alvimex
{
	using DG.Tweening;
	using Spine;
	using System.Collections;
	using UnityEngine;
	using Event = Spine.Event;
	public class DriverRoboko : CarRoboko
	{
		[Header("Throw")]
		[SerializeField] private EnemyMultiGunTrigger knifeTrigger;

		/** クールタイム */
		[SerializeField] private float throwCooldown;

		/** ナイフ投げ時に立つ位置 */
		[SerializeField] private Vector3 standPos;

		/** ナイフをキャッチしたか */
		bool isCatch;

		/** ナイフを投げていいか */
		bool isThrowable;


		/** コルーチン */
		Coroutine coroutine;

		/** 初期位置 */
		Vector3 defaultPos;

		protected override void Start()
		{
			base.Start();
			if(isStrong)
			{
				var skin = new Skin("roboko");
				var skinData = skAnim.skeleton.Data;
				skin.AddSkin(skinData.FindSkin("Red"));
				skin.AddSkin(skinData.FindSkin("Normal"));
				skin.AddSkin(skinData.FindSkin("NormalRed"));
				skin.AddSkin(skinData.FindSkin("Lv23Red"));
				skin.AddSkin(skinData.FindSkin("StrongCarRobokoRed"));
				skAnim.SetSkinAndApply(skin);
			}
			else
			{
				skAnim.SetSkinAndApply(skAnim.GetComponent<RobokoSkin>().GetSkin(RobokoSkinIds.Lv2Red));
			}

			skAnim.AnimationState.SetAnimation(0, "Car/Driver", true);
			defaultPos = transform.localPosition;
		}

		void Update()
		{
			if(isDead)
			{
				return;
			}

			if(isThrowable)
			{
				//ナイフを投げるときのみプレイヤーの向きを向く
				FaceToPlayer();
			}
		}

		/** 立った状態でナイフを投げる */
		public void Stand(int dir)
		{
			if(!IsKnifeEnabled())
			{
				return;
			}
			// The current position is recaptured so that Sit returns here. standPos.x is
			// multiplied by dir in place.
			defaultPos = transform.localPosition;
			standPos.x *= dir;
			transform.DOLocalMove(transform.localPosition + standPos, 0.2f).SetLink(gameObject);
			skAnim.AnimationState.SetAnimation(0, "Car/KnifePlay", true);
		}

		/** 座った状態でナイフを投げる */
		public void Sit(int dir)
		{
			if(!IsKnifeEnabled())
			{
				return;
			}
			transform.DOLocalMove(defaultPos, 0.2f).SetLink(gameObject);
			Face(dir);
			skAnim.AnimationState.SetAnimation(0, "Car/Driver", true);
		}

		/** ナイフを投げ続ける */
		public void StartThrow()
		{
			if(!IsKnifeEnabled())
			{
				return;
			}
			isCatch = false;
			isThrowable = true;
			// The coroutine stays suspended until OnEvent sees "CatchKnife".
			coroutine = StartCoroutine(ThrowKnife());
		}

		/** ナイフを投げ続ける停止 */
		public void StopThrow()
		{
			if(!IsKnifeEnabled())
			{
				return;
			}
			// Clearing isThrowable stops Update from turning to the player.
			isThrowable = false;
			this.StopCoroutineNullOK(coroutine);
			skAnim.AnimationState.SetAnimation(0, "Car/KnifePlay", true);
		}

		/** ナイフを投げ続ける */
		IEnumerator ThrowKnife()
		{
			yield return new WaitUntil(() => isCatch);
			while(true)
			{
				// The loop never ends by itself. Only StopThrow or OnDead stops it.
				skAnim.AnimationState.SetAnimation(0, "Car/Throw", false);
				yield return new WaitForSeconds(throwCooldown);
			}
		}

		bool IsKnifeEnabled()
		{
			return isStrong && !isEasy;
		}

		public override void OnDead()
		{
			base.OnDead();
			knifeTrigger.CancelShooting();
			this.StopCoroutineNullOK(coroutine);
		}

		protected override void OnEvent(TrackEntry trackEntry, Event e)
		{
			if(e.Data.Name == "Throw")
			{
				knifeTrigger.StartShot();
			}
			else if(e.Data.Name == "CatchKnife")
			{
				isCatch = true;
			}
		}
	}
}
