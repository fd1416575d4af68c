/*
 * Shows one owned skill as a looping Spine animation and swaps it for a frozen grayscale copy once
 * the skill's condition fails. Init must set the id before Start plays the animation named by
 * SkillLoader.ToString. Update checks the condition every frame, and currentSkGraphic tracks
 * whichever graphic is visible so that ToggleFreeze reaches it.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex {
    public class SkillIcon : MonoBehaviour {
        [SerializeField]
        private SkeletonGraphic skGraphic = null;
        [SerializeField]
        private SkeletonGraphic grayScaleSkGraphicPrefab = null;
        
        private SkillIds id = default;
        private bool isGrayscale = false;

        private SkeletonGraphic currentSkGraphic = null;

        public void Init(SkillIds id) {
            this.id = id;
        }

        void Start() {
            currentSkGraphic = skGraphic;
            skGraphic.AnimationState.SetAnimation(0,SkillLoader.ToString(id),true);
            skGraphic.SetRectByMeshBounds();
        }

        void Update() {
            // 条件に当てはまらないスキルはグレーになる
            if (id == SkillIds.HpFullRecovery) {
                SetGrayScale();
            } else if (id == SkillIds.GunCustomize) {
                SetGrayScale();
            } else if (id == SkillIds.InstantHp) {
                SetGrayScale();
            } else if (id == SkillIds.LuckyUp && StageStatus.Current.luckUpCount == 0) {
                SetGrayScale();
            } else if (id == SkillIds.NormalEnemyDamageUp && !PlayerStatus.Current.enableNormalEnemyDamageUp) {
                SetGrayScale();
            } else if (id == SkillIds.BossDamageUp && !PlayerStatus.Current.enableBossDamageUp) {
                SetGrayScale();
            } else if (id == SkillIds.PowerUpUntilDamaged && !PlayerStatus.Current.enablePowerUpUntilDamage) {
                SetGrayScale();
            } else if (id == SkillIds.Revive && PlayerStatus.Current.revivableHp == 0) {
                SetGrayScale();
            }
        }

        public void ToggleFreeze(bool freeze) {
            if (currentSkGraphic != null) currentSkGraphic.freeze = freeze;
        }

        public void SetGrayScale() {
            // Only the first call changes anything, so Update can call this every frame.
            if (isGrayscale) return;

            isGrayscale = true;
            skGraphic.gameObject.SetActive(false);
            // The gray copy is a sibling under the same parent. It is set to non-looping with
            // timeScale 0, so it holds its starting pose.
            var grayGraphic = Instantiate(grayScaleSkGraphicPrefab,this.skGraphic.transform.parent);
            grayGraphic.AnimationState.SetAnimation(0,SkillLoader.ToString(id),false);
            grayGraphic.timeScale = 0f;
            grayGraphic.SetRectByMeshBounds();
            // Later ToggleFreeze calls act on the gray copy; the hidden colored graphic keeps its
            // last freeze state.
            currentSkGraphic = grayGraphic;
        }
    }
}
