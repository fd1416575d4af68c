/*
 * Shows one owned gear on the result screen by looping its skill's Spine animation, or hides the
 * graphic for an empty cell.
 */
using UnityEngine;
using Spine.Unity;

namespace Alvimex
{
    public class ResultGear : MonoBehaviour
    {
        [SerializeField] SkeletonGraphic skGraphic;

        public void Set(SkillIds id)
        {
            if (id == SkillIds.None)
            {
                skGraphic.gameObject.SetActive(false);
                return;
            }

            skGraphic.AnimationState.SetAnimation(0, SkillLoader.ToString(id), true);
            skGraphic.SetRectByMeshBounds();
        }
    }
}
