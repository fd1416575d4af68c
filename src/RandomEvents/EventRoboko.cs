/*
 * The host object; it picks and starts one random event on its first room entry. It does so only
 * if the save says the player has already talked to it. A static reserved id, if set, replaces
 * random selection once. The chosen id is added to the stage's occurred set so the loader skips it
 * for the rest of the stage, and the child named after it is activated.
 */
using UnityEngine;
using UnityEngine.Events;
using Spine;
using Spine.Unity;

namespace Alvimex.RandomEvents
{
    public class EventRoboko : MonoBehaviour
    {
        [SerializeField]
        SkeletonAnimation skAnim;
        [SerializeField]
        EventRobokoTalk talk;
        [SerializeField]
        EventRobokoTarget target;
        [SerializeField]
        RandomEventIds debugId;

        RandomEvent re;
        /// <summary>
        /// Read and reset to None by the next OnEnterRoom that reaches selection.
        /// </summary>
        public static RandomEventIds reserveRandomEventId;
        bool isInited;
        private void Start()
        {
            if (talk == null)
                return;
            skAnim.AnimationState.SetAnimation(1, "Gun/EyeDir", false);
            if (talk.IsFirstTalk)
            {
                skAnim.AnimationState.SetAnimation(0, "InitIdle", false);
                talk.enabled = true;
            }
            else
            {
                skAnim.AnimationState.SetAnimation(0, "SE/Idle", true);
                target.ToggleHeadDir(true);
            }
        }

        public void OnEnterRoom()
        {
            if(SaveManager.Inst.Game.hasTalkedEventRoboko && !target.IsDead())
                target.FaceToPlayer();
            if (isInited)
                return;
            isInited = true;
            // isInited is already set here, so if the player has not talked yet, this instance
            // never selects an event.
            if (!SaveManager.Inst.Game.hasTalkedEventRoboko)
                return;

            if(reserveRandomEventId != RandomEventIds.None)
            {
                re = RandomEventLoader.GetEventForDebug(reserveRandomEventId);
                reserveRandomEventId = RandomEventIds.None;
            }
            else
                re = RandomEventLoader.GetRandom();

            if (re != null)
            {
                StageStatus.Current.occuredEventIds |= re.id;
                // Requires a child whose name exactly matches the enum name.
                transform.Find(re.id.ToString()).gameObject.SetActive(true);
            }
            else Debug.LogError("NO EVENT FOUND");
        }

        public void FinishRobokoEvent()
        {
            if (talk != null && !target.IsDead())
                talk.enabled = true;
        }

    }
}
