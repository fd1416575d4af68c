/*
 * Plays a one-shot heal effect on the player. It reparents itself to the player at the local
 * origin and starts the Spine animation. It plays the effect 0.3 s later, then deactivates itself
 * after a further 1.5 s.
 */
using Spine.Unity;
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class AddInstantHpBySkill : MonoBehaviour
    {
        [SerializeField] private EffectDefine effect;
        [SerializeField] private SkeletonAnimation skAnim;

        private IEnumerator Start()
        {
            transform.parent = PlayingManager.Inst.Player.transform;
            transform.localPosition = Vector3.zero;
            skAnim.AnimationState.SetAnimation(0, "InstantHpAnim", false);
            yield return new WaitForSeconds(0.3f);
            effect.Play();
            yield return new WaitForSeconds(1.5f);
            gameObject.SetActive(false);
        }
    }
}
