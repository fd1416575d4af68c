/*
 * Plays the factory memory. It poses one group facing north-east with spears and another facing
 * south-east with rifles, then runs the base fade-in. It shows a speech line for duration seconds
 * and then returns.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// Memory Event at Factory
	/// </summary>
    public class MemorySceneFactory : MemoryScene
    {
        [SerializeField] SkeletonAnimation[] robokoN;
        [SerializeField] SkeletonAnimation[] robokoS;
        [SerializeField] float duration;
        [SerializeField] FukidashiPoint fp;

        protected override IEnumerator Start()
        {
            // initial motion
            foreach (var r in robokoN)
            {
                r.AnimationState.SetAnimation(0, "NE/Idle", true);
                r.AnimationState.SetAnimation(1, "Equip/Spear", false);
            }

            foreach (var r in robokoS)
            {
                r.AnimationState.SetAnimation(0, "SE/Idle", true);
                r.AnimationState.SetAnimation(1, "Equip/AssaultRifle", false);
                r.AnimationState.SetAnimation(2, "Gun/EquipGun", false);
            }

            // Yielding the base enumerator runs it as a nested coroutine, so the speech waits for
            // the fade-in to end.
            yield return base.Start();
            fp.ShowParallel("M_PrologMemory2", duration, false);

            yield return new WaitForSeconds(duration);
            Return();
        }
    }
}
