/*
 * Marks a weapon that can be parried. OnParry stops the linked DamageArea and passes the push
 * direction to iPariable, and GetTarget names the attacker, preferring the DamageArea's source
 * over targetObject.
 */
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// パリィ可能な武器
    /// </summary>
    public class Parriable : MonoBehaviour
    {
        /// <summary>
        /// パリィされたときの処理を持っているクラス
        /// </summary>
        public IParriable iPariable { get; set; }
        public GameObject targetObject;
        public bool needHitStop = true;
        /// <summary>
        /// 設定していればそっちの発射者情報を取る
        /// </summary>
        [SerializeField] private DamageArea damageArea;

        /// <summary>
        /// 当たった時に当たり判定を消す
        /// </summary>
        /// <param name="dir">吹き飛ぶ方向</param>
        public void OnParry(Vector3 dir)
        {
            // Both calls are null-conditional, so either reference may be left unset.
            damageArea?.StopPlay();
            iPariable?.OnParry(dir);
        }

        public GameObject GetTarget()
        {
            //武器側にダメージが設定されていればそっちの発射者情報を取る
            if (damageArea != null)
            {
                return damageArea.SourceTargetBase.gameObject;
            }

            return targetObject;        
        }
    }
}
