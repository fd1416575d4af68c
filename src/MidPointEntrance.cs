/*
 * A trigger at one of the midpoint room's exits. It passes its direction index once to the
 * callback given to Init.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Alvimex
{
    /// <summary>
    /// MidPointRoomＰマークの入口
    /// </summary>
    public class MidPointEntrance : MonoBehaviour
    {
        [SerializeField]
        private float sideColZ;

        /// <summary>
        /// 移動する方向　0:下, 1:左, 2:上, 3:右
        /// </summary>
        private int dir;
        private UnityEngine.Events.UnityAction<int> enterAction;
        private bool moving;

        public void Init(int dir, UnityAction<int> enterAction)
        {
            this.dir = dir;
            this.enterAction = enterAction;
            // BoxColliderの設定
            if (dir == 1 || dir == 3)
            {
                var col = GetComponent<BoxCollider>();
                col.center = new Vector3(col.center.x, col.center.y, sideColZ);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // moving is never cleared, so each entrance fires its action only once.
            if (moving) { return; }
            moving = true;
            enterAction.Invoke(dir);
        }
    }
}
