/*
 * A lottery whose chance adjusts itself. Each Decision draws with currentPercent, lowers it by
 * probabilityDown on a hit and raises it by probabilityUp on a miss, and the value carries over
 * between calls.
 */
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// 確率抽選（上げ下げ機能つき）
    /// </summary>
    [System.Serializable]
    public class Probability
    {
        /// <summary>
        /// 現在の確率
        /// </summary>
        [SerializeField] private int currentPercent;
        /// <summary>
        /// 失敗するごとに上げていく確率
        /// </summary>
        [SerializeField] private int probabilityUp;
        /// <summary>
        /// 選ばれる毎に下げていく確率
        /// </summary>
        [SerializeField] private int probabilityDown;

        /// <summary>
        /// 抽選して失敗したら確率が上がる
        /// </summary>
        /// <returns></returns>
        public bool Decision()
        {
            if (Utils.Lottery(currentPercent))
            {
                // With currentPercent 50 and probabilityDown 20, a hit leaves 30 for the next
                // draw.
                currentPercent -= probabilityDown;
                return true;
            }
            currentPercent += probabilityUp;

            return false;
        }
    }
}
