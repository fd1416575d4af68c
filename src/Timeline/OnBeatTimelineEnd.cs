/*
 * Timeline hook that tells the current room, cast to BossRoom, that the beat timeline has ended.
 */
using UnityEngine;

namespace Alvimex.Timeline
{
    public class OnBeatTimelineEnd : MonoBehaviour
    {
        public void Finish()
        {
            ((BossRoom)PlayingManager.Inst.Room).OnBeatTimelineEnd();
        }
    }
}
