/*
 * A talker for the captured character: on Start it sets a fixed talk id and loops one of three
 * idle animations at random.
 */
using UnityEngine;

namespace Alvimex
{
    // オープニングでつかまってるロボ子
    public class CapturedRoboko : Talker
    {
        private void Start()
        {
            // The integer form of Random.Range excludes its upper bound, so i is 0, 1 or 2.
            var i = Random.Range(0, 3);
            id = "M_CapturedRobokoA";
            if (i == 0) skAnimation.AnimationState.SetAnimation(0, "Home/Idle1", true);
            else if (i == 1) skAnimation.AnimationState.SetAnimation(0, "Home/Idle2", true);
            else skAnimation.AnimationState.SetAnimation(0, "Home/Idle3", true);
        }
    }
}
