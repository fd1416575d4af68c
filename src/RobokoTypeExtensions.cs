/*
 * Picks a random gun attack type value in a range that moves up with stage progress: stage 0 gives
 * 1–2, stage 1 gives 1–3, stage 2 gives 2–5, and any other stage gives 3–5.
 */
using UnityEngine;

namespace Alvimex
{
    public static class RobokoTypeExtensions
    {
        public static RobokoAttackTypes GetRandomGunTypeByLevel()
        {
            var stage = StageStatus.Current.stageProgress;

            int min;
            int max;

            if (stage == 0)
            {
                min = 1;
                max = 2;
            }
            else if (stage == 1)
            {
                min = 1;
                max = 3;
            }
            else if (stage == 2)
            {
                min = 2;
                max = 5;
            }
            else
            {
                min = 3;
                max = 5;
            }

            // The integer Random.Range excludes max, so the +1 makes max reachable.
            return (RobokoAttackTypes)Random.Range(min, max + 1);
        }
    }
}
