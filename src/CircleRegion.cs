/*
 * Blinks the warning circle's shared material between red and white every duration seconds of
 * Time.time, so every renderer using that material flashes in step; it is set back to red on
 * destroy.
 */
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// 攻撃予測円の挙動
    /// </summary>
    public class CircleRegion : MonoBehaviour
    {
        /// <summary>
        /// 色変更の間隔
        /// </summary>
        [SerializeField] private float duration;
        [SerializeField] private MeshRenderer circleRenderer;

        private void Update()
        {
            bool isInside = Mathf.FloorToInt(Time.time / duration) % 2 == 0;
            circleRenderer.sharedMaterial.SetColor(Consts.baseColorId, isInside ? Color.red : Color.white);
        }

        private void OnDestroy()
        {
            circleRenderer.sharedMaterial.SetColor(Consts.baseColorId, Color.red);
        }
    }
}
