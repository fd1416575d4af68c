/*
 * Measures the player against an eye transform. Init stores the player, the eye and a
 * SensorSetting; after that, each Update recomputes only the measures the setting enables:
 * distance, angles against the eye's right axis flipped by Dir, a horizontal angle, and a raycast
 * line-of-sight check. Measures that are not enabled keep their last value.
 */
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// プレイヤーを感知する
    /// </summary>
    public class Sensor : MonoBehaviour
    {
        /// <summary>
        /// 距離
        /// </summary>
        public float Distance { get; private set; }
        /// <summary>
        /// 真ん中からの角度
        /// </summary>
        public float Angle { get; private set; }
        /// <summary>
        /// 角度
        /// </summary>
        public float SignedAngle { get; private set; }
        /// <summary>
        /// 地面との角度
        /// </summary>
        public float GroundAngle { get; private set; }
        /// <summary>
        /// レイがプレイヤーに当たったか
        /// </summary>
        public bool RayHitted { get; private set; }
        /// <summary>
        /// レイが当たったときの距離
        /// </summary>
        public float RayHittedDistance { get; private set; }
        /// <summary>
        /// プレイヤーの情報
        /// </summary>
        private Player player;
        /// <summary>
        /// 目
        /// </summary>
        private Transform eye;
        /// <summary>
        /// センサーの感度
        /// </summary>
        private SensorSetting setting;
        /// <summary>
        /// 方向
        /// </summary>
        public int Dir { get; set; } = 1;

        public void Init(Transform eye, SensorSetting setting)
        {
            player = PlayingManager.Inst.Player;
            this.eye = eye;
            this.setting = setting;
        }

        public void Update()
        {
            // Update does nothing before Init, or if PlayingManager had no player when Init ran.
            if (player == null) return;
            var ray = player.center.position - eye.position;

            //距離
            if (setting.useDistance)
            {
                Distance = Vector3.Distance(eye.position, player.center.position);
            }

            //真ん中からの角度
            if (setting.useAngle)
            {
                // With Dir -1 the angle is measured against -eye.right. Angle runs from 0 to 180,
                // and SignedAngle from -180 to 180 about world up.
                Angle = Vector3.Angle(ray, Dir * eye.right);
            }

            //角度
            if (setting.useSignedAngle)
            {
                SignedAngle = Vector3.SignedAngle(ray, Dir * eye.right, Vector3.up);
            }

            //地面との角度
            if(setting.useGroundAngle)
            {
                var vec = ray;
                vec.y = 0;

                var forward = eye.right;
                forward.y = 0;
                // Here Dir flips the flattened player vector instead of the axis, which gives the
                // same angle; both vectors have y set to 0.
                GroundAngle = Vector3.Angle(forward, Dir * vec);
            }

            //レイキャスト
            if (setting.useRaycast)
            {
                // RayHitted is cleared on each call, but RayHittedDistance keeps its old value
                // when nothing in sensorMask is hit within 100 units. Any non-player collider hit
                // first blocks sight.
                RayHitted = false;
                if (Physics.Raycast(eye.position, ray, out var hit, 100, LayerMasks.sensorMask))
                {
                    RayHitted = hit.collider.gameObject.layer == LayerMasks.playerLayer;
                    RayHittedDistance = Vector3.Distance(eye.position, hit.point);
                }
            }
        }
    }
}
