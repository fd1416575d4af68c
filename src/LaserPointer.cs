/*
 * Draws a guide laser. It shows either the red or the yellow child, and it places, aims and
 * stretches the Axis transform between two points.
 */
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// レーザー誘導管理
    /// </summary>
    public class LaserPointer : MonoBehaviour
    {
        [SerializeField] private Transform Axis;
        [SerializeField] private GameObject red;
        [SerializeField] private GameObject yellow;

        /// <summary>
        /// 赤くする
        /// </summary>
        public void SetRed()
        {
            red.SetActive(true);
            yellow.SetActive(false);
        }

        /// <summary>
        /// 黄色くする
        /// </summary>
        public void SetYellow()
        {
            red.SetActive(false);
            yellow.SetActive(true);
        }

        /// <summary>
        /// レーザーポインターの位置を確定する
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public void SetPos(Vector3 start, Vector3 end)
        {
            Axis.position = start;
            //始点と終点が同じなら向きは変えない
            if ((end - start).normalized != Vector3.zero)
            {
                Axis.forward = (end - start).normalized;
            }
            // Only the local Z scale changes, set to the start-to-end distance, e.g. 5 for points
            // 5 apart. When the points coincide, Z becomes 0 and the previous direction is kept.
            Axis.localScale = new Vector3(Axis.localScale.x, Axis.localScale.y, (end - start).magnitude);
        }
    }
}
