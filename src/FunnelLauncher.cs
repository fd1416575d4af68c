/*
 * Spawns funnel enemies from a boss as its HP crosses the thresholds in funnelLaunchHps, with one
 * wave per threshold, and registers each funnel as a boss-room enemy.
 */
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
    public class FunnelLauncher : MonoBehaviour
    {
        [SerializeField] private SkeletonAnimation skAnim;
        [SerializeField] private Funnel funnelPrefab;
        [SerializeField] List<int> funnelLaunchHps;
        [SerializeField] private Transform[] funnelPoints;
        /// <summary>
        /// World Y applied to each spawned funnel, whatever the spawn point's height.
        /// </summary>
        [SerializeField] private float y;
         

        /// <summary>
        /// Only the first pending threshold is checked and removed per call, so the list is
        /// consumed front to back. With three entries: the first crossing spawns one Barrage (i=0),
        /// the second one Laser (i=1), and the third spawns two (i=2 Barrage, i=3 Laser). Both
        /// funnels of the third wave appear at funnelPoints[2].
        /// </summary>
        public void OnDamage(int hp)
        {
            if(funnelLaunchHps.Count == 0 || hp > funnelLaunchHps[0])
            {
                return;
            }
            funnelLaunchHps.RemoveAt(0);
            int pointIdx = 2 - funnelLaunchHps.Count;
            int spawnLimit = pointIdx == 2 ? 2 : 1;
            for(int i = pointIdx; i < pointIdx + spawnLimit; i ++)
            {
                var funnel = Instantiate(funnelPrefab, funnelPoints[pointIdx].position, Quaternion.identity, transform.parent);
                funnel.transform.SetPositionY(y);
                funnel.Init(i % 2 == 0 ? Funnel.FunnelType.Barrage : Funnel.FunnelType.Laser);
                (SingletonMonoBehaviour<PlayingManager>.Inst.Room as BossRoom).Enemies.Add(funnel);
                // Each funnel i plays "Off/Funnel" + i once on its own track 11 + i.
                skAnim.AnimationState.SetAnimation(11 + i, "Off/Funnel" + i, false);
            }
        }
    }
}
