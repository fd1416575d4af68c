/*
 * In play mode only, tells the current BossRoom to run its last explosion.
 */
using UnityEngine;

namespace Alvimex.Timeline
{
    public class PlayLastExplosion : MonoBehaviour
    {
        public void Do()
        {
            if (!Application.isPlaying) return;
            
            ((BossRoom)PlayingManager.Inst.Room).OnLastExplosion();
        }
    }
}
