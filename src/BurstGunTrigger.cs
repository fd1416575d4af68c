/*
 * Fires num shots per burst. The first Shot loads the counter and each shot decrements it, so the
 * burst ends at zero. Only the cooldown after the last shot is scaled by lastCooldownMulti.
 */
using UnityEngine;

namespace Alvimex
{
    public class BurstGunTrigger : SingleGunTrigger
    {
        [SerializeField] private int num;
        [SerializeField] private float lastCooldownMulti;

        private int shotCount;

        public override void Shot()
        {
            if (shotCount == 0)
            {
                shotCount = num;
            }
            shotCount--;
            base.Shot();
        }

        public override bool IsShotEnd()
        {
            return shotCount == 0;
        }

        public override void OnShotExit()
        {
            // Releasing the trigger drops any remaining burst shots, so the next Shot starts a
            // fresh burst.
            shotCount = 0;
        }

        public override float CooldownMulti()
        {
            if (shotCount != 0)
            {
                return 1f;
            }
            return lastCooldownMulti;
        }
    }
}
