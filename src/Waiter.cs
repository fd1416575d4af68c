/*
 * Inspector-editable durations that create their Unity wait objects on first access and then reuse
 * the same instance for every coroutine yield. Each wait object captures the duration at the
 * moment it is created, so changing time, delay or cooldown afterwards does not affect a wait that
 * has already been created.
 */
using UnityEngine;

namespace Alvimex
{
    [System.Serializable]
    public class Waiter
    {
        public float time = 0;
        private WaitForSeconds wait = null;

        public WaitForSeconds Wait
        {
            get
            {
                if (wait == null)
                {
                    wait = new WaitForSeconds(time);
                }

                return wait;
            }
        }


        /// <summary>
        /// Realtime variant, built from the same time; it keeps running while Time.timeScale is
        /// zero.
        /// </summary>
        private WaitForSecondsRealtime realWait = null;

        public WaitForSecondsRealtime RealWait
        {
            get
            {
                if (realWait == null)
                {
                    realWait = new WaitForSecondsRealtime(time);
                }

                return realWait;
            }
        }
    }


    /// <summary>
    /// Two separately cached waits, one for a delay and one for a cooldown.
    /// </summary>
    [System.Serializable]
    public class WaitPair
    {
        public float delay = 0;
        public float cooldown = 0;
        /// <summary>
        /// Created lazily by the matching property below.
        /// </summary>
        private WaitForSeconds delayW = null, cooldownW = null;

        public WaitForSeconds DelayWait
        {
            get
            {
                if (delayW == null)
                {
                    delayW = new WaitForSeconds(delay);
                }

                return delayW;
            }
        }

        public WaitForSeconds CooldownWait
        {
            get
            {
                if (cooldownW == null)
                {
                    cooldownW = new WaitForSeconds(cooldown);
                }

                return cooldownW;
            }
        }
    }
}
