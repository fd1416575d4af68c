/*
 * An enemy bullet that weaves from side to side. Shot flattens its heading and sets a sideways
 * vector, and each Update pushes Velocity along that vector, reversing it every waveChangeDuration
 * and capping speed at bulletSpeed.
 */
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// 波打った移動をする弾
    /// </summary>
    public class WaveBullet : EnemyProjectile
    {
        /// <summary>
        /// ウェーブの力
        /// </summary>
        [SerializeField] private float wavePower;
        /// <summary>
        /// ウェーブが切り替わる時間
        /// </summary>
        [SerializeField] private float waveChangeDuration;

        /// <summary>
        /// 左右どっちに行くか。伸ばして-にすれば反転になる
        /// </summary>
        private Vector3 crossVector;
        private float waveTime;

        public override void Shot(Vector3 rayOffset)
        {
            base.Shot(rayOffset);

            var forward = transform.forward;
            forward.y = 0f;
            transform.forward = forward;
            crossVector = Vector3.Cross(transform.forward, Vector3.up);
            // Starting halfway makes the first swing half as long, so the path weaves evenly about
            // the firing line; with a duration of 1, it first flips at 0.5 s and then every 1 s.
            waveTime = waveChangeDuration / 2;
        }

        protected override void Update()
        {
            base.Update();

            waveTime += Time.deltaTime;
            if(waveTime >= waveChangeDuration)
            {
                waveTime = 0f;
                crossVector = -crossVector;
            }

            //crossVectorが伸びる方向
            Velocity = Vector3.ClampMagnitude(Velocity + crossVector * wavePower * Time.deltaTime, bulletSpeed);
        }
    }
}
