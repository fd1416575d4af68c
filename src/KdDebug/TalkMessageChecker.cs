/*
 * Plays every language entry whose key starts with "M_" through the speech bubble, one at a time,
 * to check how each message looks. The event finishes after the last one. Each message advances
 * when its bubble reports it has ended.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alvimex.KdDebug
{
	public class TalkMessageChecker : PlayerEvent
	{
		[SerializeField]
		private bool isWriteAllAtOnce;

		private bool wait;

		/// <summary>
		/// Update clears wait only while this is true.
		/// </summary>
		private bool showItem;

		private void Update()
		{
			if (InputManager.Inst.IsOK() && showItem)
			{
				wait = false;
			}
		}

		protected override void ExecuteImpl()
		{
			var texts = new List<string>();
			// The order of keys depends on the dictionary returned by LangManager.
			foreach(var key in LangManager.Inst.GetWordDict().Keys)
			{
				if (key.StartsWith("M_"))
				{
					texts.Add(key);
				}
			}

			StartCoroutine(Talk(texts.ToArray()));
		}

		private IEnumerator Talk(string[] texts, bool isItem = false)
		{
			for(int i = 0;i < texts.Length;i++)
			{
				wait = true;
				// OnFukidashiEnd clears wait when the bubble ends, which releases the WaitWhile
				// below and moves on to the next text.
				fukidashiPoint.Show(texts[i], isWriteAllAtOnce
					, OnFukidashiEnd);
				
				yield return new WaitWhile(() => wait);
			}

			Finish();
		}

		private void OnFukidashiEnd()
		{
			wait = false;
		}

	}
}
