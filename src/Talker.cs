/*
 * Plays a conversation as a chain of bubbles whose keys are id plus a counter, e.g. "Npc0" then
 * "Npc1". Each bubble's completion calls NextTalk again, and the first missing key ends the event
 * through Finish. Subclasses can react to each line in OnTalk or change the display time in
 * GetTalkDuration.
 */
using UnityEngine;
using Spine.Unity;
using Cinemachine;
using MonsterLove.StateMachine;

namespace Alvimex
{
    /// <summary>
    /// 会話イベント基底クラス.
    /// </summary>
    public class Talker : PlayerEvent
    {
        public string id;
        protected string wordId;
        protected int talkCount;

        protected override void ExecuteImpl()
        {
            base.ExecuteImpl();
            // The counter restarts at 0 on every run, so the conversation replays from its first
            // line.
            wordId = id;
            talkCount = 0;
            NextTalk();
        }

        /// <summary>
        /// 次しゃべり.
        /// </summary>
        protected virtual void NextTalk()
        {
            // 念のためアクティブかどうか
            if (!gameObject.activeInHierarchy || !enabled)
            {
                // If the object has become inactive, the chain stops here and only IsExecuting is
                // cleared; Finish is not called.
                IsExecuting = false;
                return;
            }

            string currentWordId = wordId + talkCount.ToString();
            if (LangManager.Inst.IsExist(currentWordId))
            {
                OnTalk();
                fukidashiPoint.ShowParallel(currentWordId, GetTalkDuration(), false, NextTalk);
            }
            else
            {
                Finish();
            }
            talkCount++;
        }

        protected virtual float GetTalkDuration()
        {
            return Consts.fukidashiDuration;
        }

        /// <summary>
        /// NPCごとに設定.
        /// </summary>
        protected virtual void OnTalk()
        {
        }
    }
}
