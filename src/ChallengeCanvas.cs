using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex {
	/// <summary>
	/// Challenge menu in Home, opened by ChallengeChanger. One row chooses OFF or a single
	/// challenge; closing saves it and fires ChallengeEnd.
	/// </summary>
	public class ChallengeCanvas : SelectableMenu {
		[SerializeField]
		private ChoiceSetting choiceSettingPrefab;

		private ChoiceSetting choice;
		private List<Challenges> values;
		private string[] names;

		/// <summary>
		/// Choice 0 is no challenge; the others are the single challenge bits in enum order, as
		/// Challenge.GetCurrentChallengeNo expects one bit at most.
		/// </summary>
		protected override void MakeContent() {
			base.MakeContent();
			values = new List<Challenges> { 0 };
			var nameList = new List<string> { "OFF" };
			foreach (Challenges c in Enum.GetValues(typeof(Challenges))) {
				if (c != 0 && !values.Contains(c)) {
					values.Add(c);
					nameList.Add(c.ToString());
				}
			}
			names = nameList.ToArray();

			choice = Instantiate(choiceSettingPrefab, menuContent);
			choice.Set(0, "Challenge", names);
			choice.selectCallback = (index, key) => {
				SaveManager.Inst.Game.challenge = values[index];
			};
		}

		public override void Activate() {
			var index = values.IndexOf(SaveManager.Inst.Game.challenge);
			// Set shows the saved challenge without calling selectCallback. Several bits set by
			// the debug menu show as OFF and stay saved until a choice is made.
			choice.Set(index < 0 ? 0 : index, "Challenge", names);
			base.Activate();
		}

		protected override void OnDeactivateComplete() {
			base.OnDeactivateComplete();
			SaveManager.Inst.Save();
			KdSubject.Trigger(new SystemEventData(SystemEventTypes.ChallengeEnd));
		}
	}
}
