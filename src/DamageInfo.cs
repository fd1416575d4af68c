/*
 * DamageInfo holds one damage number. DamageInfoQueue buffers these, and each Update call shows at
 * most one, spaced 0.05 seconds apart, at floatingTextPos through the floating object spawner.
 * Clear shows all pending entries at once.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Alvimex
{

    /// <summary>
    /// ダメージの情報
    /// </summary>
    public struct DamageInfo
    {
        public int val;
        public int dir;
        public bool isBlink;
        public bool isRecover;

        /// <summary>
        /// リセットする
        /// </summary>
        public void Reset()
        {
            // Reset leaves dir unchanged.
            val = 0;
            isBlink = false;
            isRecover = false;
        }
    }

    /// <summary>
    /// ダメージ数値情報
    /// </summary>
    public class DamageInfoQueue
    {
        /// <summary>
        /// キュー
        /// </summary>
        public Queue<DamageInfo> queue = new Queue<DamageInfo>(10);
        private float nextShowTime;
        /// <summary>
        /// キャラの真ん中
        /// </summary>
        private Transform floatingTextPos;

        public DamageInfoQueue(Transform floatingTextPos)
        {
            this.floatingTextPos = floatingTextPos;
        }

        public void Update()
        {
            //最後に処理されてから発動時間がきていて、待っている処理がるので処理を実行する
            if (Time.time >= nextShowTime && queue.Count > 0)
            {
                SingletonMonoBehaviour<FloatingObjectSpanwer>.Inst.ShowDamage(floatingTextPos, queue.Dequeue());
                // nextShowTime starts at 0, so the first entry shows on the first Update; three
                // queued entries then appear at least 0.05 seconds apart.
                nextShowTime = Time.time + 0.05f;
            }
        }

        public void Enqueue(DamageInfo info)
        {
            queue.Enqueue(info);
        }

        /// <summary>
        /// 溜まっている待ち時間を無視して全て表示する
        /// </summary>
        public void Clear()
        {
            //トランジション時に瞬間表示されるとダサいのでトランジション中には発動しない
            if (SingletonMonoBehaviour<TransitionManager>.Exist() && SingletonMonoBehaviour<TransitionManager>.Inst.IsTransition) return;

            // During a transition the queue is left intact, so its entries are shown later by
            // Update or by a later Clear.
            while (queue.Count > 0)
            {
                SingletonMonoBehaviour<FloatingObjectSpanwer>.Inst.ShowDamage(floatingTextPos, queue.Dequeue());
            }
        }
    }
}
