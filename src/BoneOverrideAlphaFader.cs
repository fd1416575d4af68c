/*
 * Fades a Spine SkeletonUtilityBone's overrideAlpha over time. FadeIn and FadeOut only set a
 * direction, and Update moves alpha by speed per second in that direction, clamped to 0..1.
 * Nothing happens until one of them is called, because dir starts at 0.
 */
using UnityEngine;
using Spine.Unity;

namespace Alvimex
{
    /// <summary>
    /// スケルトンボーンのフェードイン、アウトを実現するクラス
    /// </summary>
    public class BoneOverrideAlphaFader : MonoBehaviour
    {
        /// <summary>
        /// フェードインアウトの速度
        /// </summary>
        [SerializeField] private float speed;

        /// <summary>
        /// アタッチされているスケルトンボーン
        /// </summary>
        private SkeletonUtilityBone bone;
        /// <summary>
        /// フェードイン、アウトの方向
        /// </summary>
        private int dir;

        /// <summary>
        /// フェードアウト
        /// </summary>
        public void FadeOut()
        {
            dir = -1;
        }

        /// <summary>
        /// フェードイン
        /// </summary>
        public void FadeIn()
        {
            dir = 1;
        }

        #region UnityMethod

        private void Awake()
        {
            bone = GetComponent<SkeletonUtilityBone>();
        }

        private void Update()
        {
            //有効な値は1か-1
            if (dir == 0) return;
            var alpha = bone.overrideAlpha;
            // With speed 2 and dir -1, alpha goes from 1 to 0 in half a second. The clamp then
            // holds it at 0 for as long as dir stays -1.
            alpha += (dir * speed) * Time.deltaTime;
            bone.overrideAlpha = Mathf.Clamp(alpha, 0f, 1f);
        }
        #endregion
    }
}
