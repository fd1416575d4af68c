/*
 * Timed revive sequence that runs once on first activation. It waits wait1, then plays the Spine
 * ReviveOnPlayer animation. After wait2 it activates the child effect, and after wait3 it
 * deactivates itself.
 */
using Spine.Unity;
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class ReviveEffect : MonoBehaviour
    {
        [SerializeField] private SkeletonAnimation skAnim;
        [SerializeField] private GameObject effect;
        [SerializeField] private float wait1;
        [SerializeField] private float wait2;
        [SerializeField] private float wait3;

        private IEnumerator Start()
        {
            yield return new WaitForSeconds(wait1);
            skAnim.state.SetAnimation(0, "ReviveOnPlayer", false);
            yield return new WaitForSeconds(wait2);

            effect.SetActive(true);
            yield return new WaitForSeconds(wait3);
            gameObject.SetActive(false);
        }
    }
}
