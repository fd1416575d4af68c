/*
 * A player event that is shown only once the game is cleared. Its arrow stays visible until the
 * challenge menu has been opened once. Executing it opens ChallengeCanvas, and closing the canvas
 * calls Finish, which rebuilds the "Challenge_On" balloon.
 */
using UnityEngine;

namespace Alvimex
{
    public class ChallengeChanger : PlayerEvent
    {
        [SerializeField] private ChallengeCanvas challengeCanvas;
        [SerializeField] private GameObject arrow;

        private Fukidashi fukidashi;

        protected override void Awake()
        {
            base.Awake();

            // Before the game is cleared, the whole object is hidden and nothing else is set up.
            if (!SaveManager.Inst.Game.IsClear())
            {
                gameObject.SetActive(false);
                return;
            }

            if (!SaveManager.Inst.Game.hasCheckedChallenge)
                arrow.SetActive(true);
            else
                arrow.SetActive(false);
            // The balloon refresh waits 3 seconds after a game over and runs at once otherwise.
            this.InvokeDelayTime(SingletonMonoBehaviour<GameManager>.Inst.IsGameOvered ? 3 : 0, RefreshFukidashi);
        }

        protected override void ExecuteImpl()
        {
            base.ExecuteImpl();
            // The flag changes only the in-memory save; nothing is written to disk here.
            SaveManager.Inst.Game.hasCheckedChallenge = true;
            arrow.SetActive(false);
            KdSubject.Trigger(new SystemEventData(SystemEventTypes.ChallengeStart));
            challengeCanvas.gameObject.SetActive(true);
            challengeCanvas.Activate();
            challengeCanvas.DeactivateAction = Finish;
        }

        protected override void Finish()
        {
            base.Finish();
            RefreshFukidashi();
        }

        private void RefreshFukidashi()
        {
            // The previous balloon is finished first, so at most one is kept. A new one is shown
            // only while a challenge is on.
            if (fukidashi != null)
            {
                fukidashi.Finish(true);
                fukidashi = null;
            }
            if (Challenge.IsChallengeOn())
            {
                fukidashi = fukidashiPoint.ShowParallel("Challenge_On");
            }
        }
    }
}
