/*
 * A timed chance check that grows on failure. Update accumulates time. Once decitionTime has
 * passed, Decision resets the timer and draws with the current chance, which goes back to
 * probability on success and rises by probabilityUp on failure. Init must run first to load the
 * base chance.
 */
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// 状態を変化させるか決定する
    /// </summary>
    [System.Serializable]
    public class DecisionSet
    {
        /// <summary>
        /// 決定する間隔
        /// </summary>
        public float decitionTime;
        /// <summary>
        /// 遷移確率
        /// </summary>
        public int probability;
        /// <summary>
        /// 状態遷移ができなかったときに次の確率に加算する値
        /// </summary>
        public int probabilityUp;
        /// <summary>
        /// 現在の確率
        /// </summary>
        [System.NonSerialized] private int currentProbability;
        [System.NonSerialized] private float tmpTime;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            currentProbability = probability;
        }

        /// <summary>
        /// 経過時間を更新する
        /// </summary>
        public void Update()
        {
            tmpTime += Time.deltaTime;
        }

        /// <summary>
        /// 遷移するか決める決める
        /// </summary>
        /// <returns></returns>
        public bool Decision()
        {
            // Before the interval passes, no draw happens and the result is false. With
            // probability 30 and probabilityUp 20, failed draws give 30, then 50, then 70, one
            // draw per interval.
            if (tmpTime >= decitionTime)
            {
                tmpTime = 0f;
                //遷移確率を抽選したら、成功なら現在の確率は元に戻す
                if (Utils.Lottery(currentProbability))
                {
                    currentProbability = probability;
                    return true;
                }
                //遷移できなかったら次の成功確率を上げる
                currentProbability += probabilityUp;
            }
            return false;
        }
    }
}
