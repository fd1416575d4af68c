/*
 * Robot-run trial event. It greets the player, starts a battle through TrialSpawner when executed
 * and hands out two treasure boxes when the battle ends. It listens for the robot's death on its
 * parent object. After that death, the battle can still end and open the room, but no rewards are
 * given.
 */
using UnityEngine;

namespace Alvimex.RandomEvents
{
	public class TrialEvent : PlayerEvent
	{
		[SerializeField]
		private string greeting;
		[SerializeField]
		private string thanks;
		[SerializeField]
		private string end;
		[SerializeField]
		private TrialSpawner trialSpawner;

		[SerializeField]
		private GameObject disableObject;

		private bool isFinished;

		protected override void Awake()
		{
			base.Awake();
			if (disableObject != null) disableObject.SetActive(false);

			// The parent must carry an EventRobokoTarget, or this throws during Awake.
			var robokoTarget = transform.parent.GetComponent<EventRobokoTarget>();
			robokoTarget.DeadCallback += OnDead;
		}

		private void OnDead()
		{
			// Disabling the component is the flag OnFinishBattle checks to skip rewards; it also
			// stops OnEnable greetings.
			enabled = false;
		}

		protected override void ExecuteImpl()
		{
			base.ExecuteImpl();
			fukidashiPoint.ShowParallel(thanks, Consts.fukidashiDuration);
			// Enabling the spawner runs its Awake, which sets up and starts the battle.
			trialSpawner.gameObject.SetActive(true);
			PlayingManager.Inst.PlayBGM();
		}

		public void OnFinishBattle()
		{
			isFinished = true;
			trialSpawner.gameObject.SetActive(false);
			(PlayingManager.Inst.Room as EventRoom).OpenEntrance();
			DropItemSpawner.Inst.StartChaseMoney(0.25f);
			if (!enabled) return;

			transform.parent.GetComponent<EventRoboko>().FinishRobokoEvent();
			DropItemSpawner.Inst.DropTreasureBox(transform.position + Vector3.right * 3, TreasureType.Skill, isPosFixed: true);
			// Under the knife-only challenge, the left box is a second skill box instead of a gun
			// box. Boxes sit 3 units to either side on x.
			if (Challenge.IsKnifeOnly())
			{
				DropItemSpawner.Inst.DropTreasureBox(transform.position + Vector3.right * -3, TreasureType.Skill, isPosFixed: true);
			}
			else
			{
				DropItemSpawner.Inst.DropTreasureBox(transform.position + Vector3.right * -3, TreasureType.Gun, isPosFixed: true);
			}

			fukidashiPoint.ShowParallel(end, Consts.fukidashiDuration);
		}

		/// <summary>
		/// The greeting is skipped once the battle is finished. Otherwise it appears one frame
		/// after enabling.
		/// </summary>
		protected void OnEnable()
		{
			if (isFinished) return;

			this.InvokeDelayFrame(1, () =>
			{
				fukidashiPoint.ShowParallel(greeting);
			});
		}
	}
}
