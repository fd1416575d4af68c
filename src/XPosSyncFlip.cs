/*
 * Mirrors its local X with the skeleton each frame. The X stored in Awake is multiplied by ScaleX,
 * so -1 puts the object on the other side.
 */
using UnityEngine;
using Spine.Unity;

namespace Alvimex
{
    /// <summary>
    /// スケルトンの左右反転に合わせてX座標を反転する
    /// </summary>
    public class XPosSyncFlip : MonoBehaviour
    {
        [SerializeField] private SkeletonAnimation skAnim;
        private float x;

        private void Awake()
        {
            x = transform.localPosition.x;
        }

        private void Update()
        {
            transform.SetLocalPositionX(skAnim.skeleton.ScaleX * x);
        }
    }
}
