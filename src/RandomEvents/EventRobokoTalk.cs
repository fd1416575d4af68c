/*
 * Dialogue for the host, with two modes chosen from the save flag. On the first meeting, hitting
 * the host starts a talk that plays an intro animation. At its first line the talk switches to the
 * repeat words, saves the flag and drops an HP treasure box. On later meetings only the first hit
 * gets a one-time line. Death disables the component and stops its coroutines.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex.RandomEvents
{
    public class EventRobokoTalk : Talker
    {
        EventRobokoTarget robokoTarget;
        bool isTalked;
        bool isDamaged;

        public bool IsFirstTalk { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            IsFirstTalk = !SaveManager.Inst.Game.hasTalkedEventRoboko;
            if (IsFirstTalk)
                wordId = this.id;
            else
                wordId = "M_EventRobokoC";
            robokoTarget = GetComponent<EventRobokoTarget>();
            robokoTarget.DamageCallback += OnDamage;
            robokoTarget.DeadCallback += OnDead;
        }

        void Start()
        {
        }

        void OnDamage()
        {
            // Hits during a talk, or while the component is disabled, are ignored.
            if (IsExecuting || !enabled) return;
            if (IsFirstTalk)
            {
                if(!isTalked)
                    Execute();
            }
            else
            {
                if (!isDamaged)
                {
                    isDamaged = true;
                    fukidashiPoint.ShowParallel("M_EventRobokoHit", Consts.fukidashiDuration);
                }
            }
        }

        void OnDead()
        {
            enabled = false;
            StopAllCoroutines();
        }

        protected override void ExecuteImpl()
        {
            isTalked = true;
            talkCount = 0;
            if (IsFirstTalk)
                StartCoroutine(InitFirstTalk());
            else
                NextTalk();
        }

        IEnumerator InitFirstTalk()
        {
            var t = skAnimation.AnimationState.SetAnimation(0, "Init", false);
            yield return new WaitUntil(() => t.IsComplete);
            skAnimation.AnimationState.SetAnimation(0, "SE/Idle", true);
            robokoTarget.ToggleHeadDir(true);
            NextTalk();
        }

        protected override float GetTalkDuration()
        {
            return 2.5f;
        }

        protected override void OnTalk()
        {
            base.OnTalk();
            // ExecuteImpl resets talkCount to 0; this branch runs when it reads 1 after
            // base.OnTalk.
            if (IsFirstTalk && talkCount == 1)
            {
                wordId = "M_EventRobokoB";
                IsFirstTalk = false;
                SaveManager.Inst.Game.hasTalkedEventRoboko = true;
                DropItemSpawner.Inst.DropTreasureBox(transform.position + new Vector3(3, 0, -3), TreasureType.Hp2, true);
            }
        }

        private void OnDisable()
        {
            // enabled is still true here only when the GameObject is deactivated rather than this
            // component. A first talk cut off that way is reset to its starting pose so it can
            // start again, and MixDuration 0 snaps the animation.
            if (IsFirstTalk && enabled)
            {
                isTalked = false;
                IsExecuting = false;
                skAnimation.AnimationState.SetAnimation(0, "InitIdle", false).MixDuration = 0f;
                robokoTarget.ToggleHeadDir(false);
            }
        }
    }
}
