/*
 * Debug helper that makes timeline processing heavy: Finish spins on a Stopwatch for one second,
 * blocking the calling thread.
 */
using System.Diagnostics;
using UnityEngine;

namespace Alvimex.Timeline
{
    /// <summary>
    /// タイムラインの処理を重くするスクリプト
    /// デバッグ用
    /// </summary>
    public class DebugTimelineSpike : MonoBehaviour
    {
        public void Finish()
        {
            var sw = Stopwatch.StartNew();
            while (sw.Elapsed.TotalSeconds < 1)
            {
            }
        }
    }
}
