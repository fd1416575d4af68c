/*
 * A speech point that turns the living host toward the player for every bubble. For texts listed
 * in headDirLockKeys, it turns off head tracking until that bubble completes, then calls the
 * caller's onComplete.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Alvimex.RandomEvents
{
    public class FukidashiPointRoboko : FukidashiPoint
    {
        [SerializeField]
        EventRobokoTarget target;
        [SerializeField]
        string[] headDirLockKeys;

        public override Fukidashi ShowParallel(string text, float duration = 0f, bool writeAllAtOnce = false, Action onComplete = null)
        {
            if(!target.IsDead())
                target.FaceToPlayer();
            bool isHeadLock = false;
            if (headDirLockKeys.Contains(text))
            {
                isHeadLock = true;
                target.ToggleHeadDir(false);
            }
            return base.ShowParallel(text, duration, writeAllAtOnce, () =>
            {
                if (isHeadLock) target.ToggleHeadDir(true);
                onComplete?.Invoke();
            });
        }
    }

}
