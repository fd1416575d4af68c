using System;
using Spine.Unity;
using UnityEngine;

namespace Alvimex {
	/// <summary>
	/// Place where a character's speech bubbles appear. Each message makes a new Fukidashi here
	/// and closes the one before. Texts are word ids read through LangManager.
	/// </summary>
	public class FukidashiPoint : MonoBehaviour {
		[SerializeField]
		private Fukidashi fukidashiPrefab;
		[SerializeField]
		private Fukidashi itemFukidashiPrefab;
		/// <summary>
		/// Title colour of item bubbles, indexed by the item's Rare5.
		/// </summary>
		[SerializeField]
		private Color[] rareColors;
		/// <summary>
		/// Optional speaker whose animation follows the talk animation table of each message.
		/// </summary>
		[SerializeField]
		private SkeletonAnimation talkAnimation;

		private Fukidashi current;

		/// <summary>
		/// While locked, new messages and Hide are ignored, so the last message stays up.
		/// </summary>
		public bool IsLocked { get; set; }

		/// <summary>
		/// Shows a message while the game goes on. With a duration it closes by itself and then
		/// calls onComplete; with 0 it stays until hidden or replaced. Returns null while locked.
		/// </summary>
		public virtual Fukidashi ShowParallel(string text, float duration = 0f, bool writeAllAtOnce = false, Action onComplete = null) {
			if (IsLocked) {
				return null;
			}
			PlayTalkAnimation(text);
			return Open(fukidashiPrefab, LangManager.Inst.GetWord(text), duration, writeAllAtOnce, false, onComplete);
		}

		/// <summary>
		/// Shows a message that the player closes with the OK input, then calls onComplete.
		/// </summary>
		public void Show(string textId, bool writeAllAtOnce = false, Action onComplete = null) {
			if (IsLocked) {
				return;
			}
			PlayTalkAnimation(textId);
			Open(fukidashiPrefab, LangManager.Inst.GetWord(textId), 0f, writeAllAtOnce, true, onComplete);
		}

		/// <summary>
		/// Item explanation: the item's name as the title and the explanation shown at once. It
		/// stays until Hide.
		/// </summary>
		public void ShowItem(string titleId, string explain, int rare5 = 0, Action onComplete = null) {
			if (IsLocked) {
				return;
			}
			var fukidashi = Open(itemFukidashiPrefab, LangManager.Inst.GetWord(explain), 0f, true, false, onComplete);
			fukidashi.SetTitle(LangManager.Inst.GetWord(titleId), rareColors[rare5]);
		}

		public void Hide(bool immediate = false) {
			if (IsLocked || current == null) {
				return;
			}
			current.Finish(immediate);
			current = null;
		}

		public bool IsShowing() {
			return current != null && !current.IsFinished;
		}

		private Fukidashi Open(Fukidashi prefab, string text, float duration, bool writeAllAtOnce, bool waitInput, Action onComplete) {
			if (current != null) {
				current.Finish(true);
			}
			current = Instantiate(prefab, transform);
			current.Show(text, duration, writeAllAtOnce, waitInput, onComplete);
			return current;
		}

		private void PlayTalkAnimation(string textId) {
			if (talkAnimation != null) {
				talkAnimation.SetAnimationByAnimKey(textId);
			}
		}
	}
}
