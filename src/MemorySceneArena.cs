/*
 * Plays the arena memory as one timed coroutine. It poses a gunner and a spear unit and runs the
 * base fade-in. It then shows a speech line, starts enemy fire and spins the spear. Finally it
 * dashes the spear unit to the gunner with a tween and knocks the gunner back before returning.
 * Most delays come from serialized fields, so pacing is tuned in the inspector.
 */
using System.Collections;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// Memory Event at arena
    /// </summary>
    public class MemorySceneArena : MemoryScene
    {
        [SerializeField] private SkeletonAnimation robokoGun;
        [SerializeField] private SkeletonAnimation robokoSpear;
        [SerializeField] private EnemyGunTrigger gunTrigger;
        [SerializeField] private float startDelay;
        [SerializeField] private float dashDelay;
        [SerializeField] private float completeDelay;
        [SerializeField] private float dashDuration;
        [SerializeField] private float slashDelay;
        [SerializeField] private float blowDistance;
        [SerializeField] private float blowDuration;
        [SerializeField] private EffectDefine dashEffect;
        [SerializeField] private EffectDefine slashEffect;
        [SerializeField] private GameObject windmill;
        [SerializeField] private AudioClip windmillClip;
        [SerializeField] private AudioClip windmillHitClip;
        [SerializeField] private FukidashiPoint fp;

        protected override IEnumerator Start()
        {
            // initial motion
            robokoGun.AnimationState.SetAnimation(0, "SE/Idle", true);
            // Tracks 2 and 3 hold the weapon and gun-hold poses, layered over the looping idle on
            // track 0.
            robokoGun.AnimationState.SetAnimation(2, "Equip/Shotgun", false);
            robokoGun.AnimationState.SetAnimation(3, "Gun/EquipGun", false);
            robokoSpear.AnimationState.SetAnimation(0, "SE/Idle", true);
            robokoSpear.AnimationState.SetAnimation(2, "Equip/Spear", false);

            // Running base.Start as a nested coroutine keeps this sequence paused until the
            // fade-in finishes.
            yield return StartCoroutine(base.Start());

            // start event
            yield return new WaitForSeconds(startDelay / 2);
            // The speech bubble appears halfway through startDelay, which is why the wait is split
            // into two halves.
            fp.ShowParallel("M_PrologMemory1");
            yield return new WaitForSeconds(startDelay / 2);

            // shooting
            gunTrigger.StartShot();
            yield return new WaitForSeconds(0.5f);

            robokoSpear.AnimationState.SetAnimation(0, "SE/Windmill", true);
            SoundManager.Inst.PlaySE(windmillClip);
            windmill.SetActive(true);

            yield return new WaitForSeconds(dashDelay);

            // hit shot
            SoundManager.Inst.PlaySE(windmillHitClip);
            yield return new WaitForSeconds(0.5f);
            windmill.SetActive(false);
            robokoSpear.AnimationState.SetAnimation(0, "SE/DashReady", false);
            yield return new WaitForSeconds(0.2f);

            // dash
            robokoSpear.AnimationState.SetAnimation(0, "SE/Dash", false).MixDuration = 0;
            // The parent is tweened so the whole rig travels, stopping one unit short of the
            // gunner's x; the zero MixDuration above cuts straight into the dash pose.
            robokoSpear.transform.parent.DOMoveX(robokoGun.transform.position.x - 1, dashDuration).SetEase(Ease.Linear);
            dashEffect.Play();
            yield return new WaitForSeconds(dashDuration);

            // slash
            robokoSpear.AnimationState.SetAnimation(0, "Melee/SpearSwing", false).MixDuration = 0;
            yield return new WaitForSeconds(slashDelay);
            slashEffect.Play();

            robokoGun.AnimationState.SetAnimation(0, "Dead", false);
            // Clearing track 3 with zero mix drops the gun-hold pose at once so the death
            // animation shows alone; the gunner is then pushed blowDistance along x, easing out
            // over blowDuration.
            robokoGun.AnimationState.SetEmptyAnimation(3, 0);
            robokoGun.transform.parent.DOMoveX(robokoGun.transform.position.x + blowDistance, blowDuration).SetEase(Ease.OutCubic);
            yield return new WaitForSeconds(completeDelay);
            
            Return();
        }
    }
}
