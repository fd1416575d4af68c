/*
 * Plays the underground memory as a procession. Update walks the units right until the target
 * crosses dropX. Drop then plays the floor collapse and switches the target to its falling
 * animation. It stops the units behind the target, which turn sad, and returns after endDelay.
 */
using System;
using System.Collections;
using Spine.Unity;
using UnityEngine;

namespace Alvimex
{
	/// <summary>
	/// Memory Event at underground
	/// </summary>
    public class MemorySceneMagma : MemoryScene
    {
        [SerializeField] SkAnimChara[] robokos;
        [SerializeField] SkAnimChara targetRoboko;
        [SerializeField] SkeletonAnimation spearRoboko;
        [SerializeField] EffectDefine floorDropEffect;
        [SerializeField] float dropX;
        [SerializeField] float moveSpeed;
        [SerializeField] float endDelay;
        [SerializeField] Animation dropAnim;
        private int targetIndex;
        private bool isDrop;

        // Stop the robokos walking behind the dropped one
        private bool isStopRoboko;

        private void Awake()
        {
            targetIndex = Array.IndexOf(robokos, targetRoboko);
            // dropX is authored as an offset from this object and made world-space here; with the
            // scene at x=10 and dropX 5, the drop triggers at x=15.
            dropX += transform.position.x;
        }

        protected override IEnumerator Start()
        {
            spearRoboko.AnimationState.SetAnimation(0, "SE/Idle", true);
            spearRoboko.AnimationState.SetAnimation(1, "Equip/Spear", false);

            yield return base.Start();
        }

        private void Update()
        {
            for (int i = 0; i < robokos.Length; i++)
            {
                // Once dropped the target stays put, and once isStopRoboko is set only units at or
                // before targetIndex keep walking, so array order decides who halts.
                if (!isDrop || i != targetIndex)
                {
                    if (!isStopRoboko || i <= targetIndex)
                    {
                        robokos[i].transform.position += Vector3.right * Time.deltaTime * moveSpeed;
                    }
                }
            }

            // isDrop is set before starting Drop so the coroutine is started only once.
            if (!isDrop && targetRoboko.transform.position.x >= dropX)
            {
                isDrop = true;
                StartCoroutine(Drop());
            }
        }

        private IEnumerator Drop()
        {
            dropAnim.Play();
            floorDropEffect.Play();

            yield return new WaitForSeconds(0.05f);

            targetRoboko.skAnim.AnimationState.SetAnimation(0, "Prolog/DropMagma", false);

            yield return new WaitForSeconds(0.5f);

            spearRoboko.AnimationState.SetAnimation(0, "Event/Bow", false).TimeScale = 0.5f;
            isStopRoboko = true;

            for (int i = targetIndex + 1; i < robokos.Length; i++)
            {
                robokos[i].skAnim.AnimationState.SetAnimation(0, "Prolog/SadMagma", true);
            }

            yield return new WaitForSeconds(endDelay);
            Return();
        }
    }
}
