/*
 * An NPC event on the last-boss road that loops a Help animation and talks to the player when
 * executed. The first execution runs Talk, which shows messages M_LastBossPre0 to
 * M_LastBossPre(max-1) one by one, waiting for each bubble's completion callback. Talk then calls
 * Finish and sets isParallel. Every later execution shows M_LastBossPreEnd in parallel, with
 * Finish as its callback. While the event runs and is not parallel, Update keeps the player's aim
 * pointed at the NPC.
 */
using UnityEngine;
using System.Collections;

namespace Alvimex
{
    public class LastBossRoadChief : PlayerEvent
    {
        [SerializeField]
        private int max;

        private bool isTalked;
        private bool isFukidashiComplete;
        // Start is called before the first frame update
        void Start()
        {
            // Track 2 plays Help in a loop.
            skAnimation.AnimationState.SetAnimation(2, "Help", true);
        }

        protected override void ExecuteImpl()
        {
            base.ExecuteImpl();
            if (isTalked)
            {
                fukidashiPoint.ShowParallel("M_LastBossPreEnd", Consts.fukidashiDuration, false, Finish);
            }
            else
            {
                isTalked = true;
                StartCoroutine(Talk());
            }
        }

        private void Update()
        {
            if (IsExecuting && !isParallel)
            {
                SingletonMonoBehaviour<PlayingManager>.Inst.Player.Aim.SetDir(transform.position - SingletonMonoBehaviour<PlayingManager>.Inst.Player.transform.position);
            }
        }

        IEnumerator Talk()
        {
            for (int i = 0; i < max; i++)
            {
                // The flag is reset before each message so that WaitUntil waits for that message's
                // own bubble to complete.
                isFukidashiComplete = false;
                fukidashiPoint.Show("M_LastBossPre" + i, onComplete: OnCompleteFukidashi);
                yield return new WaitUntil(() => isFukidashiComplete);
            }

            Finish();
            // isParallel is set after Finish, so Update stops forcing the player's aim from now
            // on.
            isParallel = true;
        }

        void OnCompleteFukidashi()
        {
            isFukidashiComplete = true;
        }
    }
}
