/*
 * Pickup that upgrades the equipped gun according to its GunUpgradeType. On hit it shows a speech
 * bubble with the equipped gun's name, or "-" if there is none. While the bubble is open, it
 * listens for gun changes and refreshes the text. Buying it is refused when there is no gun, or
 * the gun is empty.
 */
using Alvimex;
using Alvimex.RandomEvents;
using UnityEngine;

namespace Alvimex.RandomEvents
{
	public class GunUpgrade : DropItem, IObserver<PlayerEventData>
	{
		[SerializeField]
		private FukidashiAlignCenter fukidashiPrefab;

		private GunUpgradeType type;
		private string title;
		/// <summary>
		/// Created on first use and then reused for later displays.
		/// </summary>
		private FukidashiAlignCenter fukidashi;

		public void SetType(GunUpgradeType type)
		{
			this.type = type;
			// The Spine animation name and the title key ("GunUpgrade_" plus the type name) both
			// come from the enum value's name, so each type needs a matching animation and text
			// key.
			skAnimation.AnimationState.SetAnimation(0, type.ToString(), true);
			title = "GunUpgrade_" + type;
		}

		public override void OnHit()
		{
			base.OnHit();
			ShowFukidashi();
		}

		private void ShowFukidashi()
		{
			if (fukidashi == null)
			{
				fukidashi = Instantiate(fukidashiPrefab, FloatingObjectSpanwer.Inst.transform);
			}

			var gun = PlayerStatus.Current.EquipedGun;
			fukidashi.ShowCenter(fukidashiPoint.transform, gun == null ? "-" : LangManager.Inst.GetWord(GunLoader.ToString(gun.id)), title);
		}

		protected override void ExecuteImpl()
		{
			if (PlayerStatus.Current.EquipedGun == null || PlayerStatus.Current.EquipedGun.IsEmpty())
			{
				IsExecuting = false;
				return;
			}
			base.ExecuteImpl();
		}

		protected override void Consume()
		{
			getEffect.Play(PlayingManager.Inst.Player.transform.position, Vector3.forward);

			// PowerUp passes 0.5 as the first and third arguments. Any other type passes 0 and
			// 1.5.
			PlayerStatus.Current.UpgradeGun(type == GunUpgradeType.PowerUp ? 0.5f : 0, 0
				, type == GunUpgradeType.PowerUp ? 0.5f : 1.5f);

			Despawn();
		}

		protected override void HideFukidashi()
		{
			if (fukidashi != null)
				fukidashi.Finish(true);
		}

		public void OnTrigger(PlayerEventData eventData)
		{
			if (eventData.eventType == PlayerEventTypes.ChangeGun)
			{
				// The bubble is refreshed only if it exists and is still showing, so a gun change
				// never opens a new one.
				if (fukidashi != null && !fukidashi.IsFinished) ShowFukidashi();
			}
		}

		protected virtual void OnEnable()
		{
			KdSubject.AddListener(this);
		}

		protected virtual void OnDisable()
		{
			KdSubject.RemoveListener(this);
			// The bubble lives under the floating object spawner, not under this item, so it is
			// closed explicitly when the item is disabled.
			HideFukidashi();
		}
	}
}
