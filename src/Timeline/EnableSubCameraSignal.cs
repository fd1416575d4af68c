/*
 * Signal receiver that points the sub virtual camera at the current boss.
 */
using UnityEngine;

namespace Alvimex.Timeline
{
    public class EnableSubCameraSignal : MonoBehaviour
    {
        public float duration;

        public void Enable()
        {
            // Does nothing outside play mode or during a virtual boss battle.
            if (!Application.isPlaying || GameManager.Inst.IsVirtualBossBattle()) return;

            // 補間時間を操作
            CameraManager.Inst.SetDefaultBlendTime(duration);
						
						var boss = ((BossRoom)PlayingManager.Inst.Room).TimelineTargetBoss;
						var targetCenter = boss.center;
            var targetObj = new GameObject("CameraMovePoint");
            targetObj.transform.position = targetCenter.position;
            // Parented to the boss so that the camera target follows it.
            targetObj.transform.SetParent(boss.transform);

            // サブVCAMを起動
            CameraManager.Inst.EnableSubVCam(targetObj.transform);
        }
    }
}
