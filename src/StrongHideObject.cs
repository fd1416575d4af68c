/*
 * Hides its game object in Awake when the current stage has the strong boss.
 */
using UnityEngine;

namespace Alvimex
{
    // 強化Bossの場合に非表示にするもの。
    public class StrongHideObject : MonoBehaviour
    {
        void Awake()
        {
            gameObject.SetActive(!StageStatus.Current.IsStrongBoss());
        }



    }
}
