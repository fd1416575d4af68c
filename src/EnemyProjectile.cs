/*
 * Enemy shot built on RayProjectile. Awake picks a layer mask from the ground and obstacle flags
 * when none is set. Shot scales speed by the player's enemy bullet multiplier, starts optional
 * homing and sizes a landing circle. RayOffsetInit counts obstacle hitters that overlap the launch
 * point as already hit. Despawn also returns the landing circle to the effects pool, and OnDisable
 * clears per-shot state for pooled reuse.
 */
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// 敵の弾
    /// </summary>
    public class EnemyProjectile : RayProjectile
    {
        /// <summary>
        /// 追尾処理
        /// </summary>
        [SerializeField] private DesignatedHoming homing;
        /// <summary>
        /// 地面を無視するか
        /// </summary>
        [SerializeField] private bool ignoreGround;
        /// <summary>
        /// 障害物を無視するか
        /// </summary>
        [SerializeField] private bool ignoreObstacle;

        /// <summary>
        /// 着弾予測円
        /// </summary>
        public Transform CircleRegion { get; set; }

        protected override void Awake()
        {
            base.Awake();
            //レイヤーが設定されていなければ設定に合わせて決める
            if (layerMask == 0)
            {
                // ignoreGround takes priority over ignoreObstacle when both are set; with neither
                // set, the mask that adds ground is used.
                if (ignoreGround)
                {
                    layerMask = LayerMasks.enemyProjectileMask;
                    return;
                }
                if (ignoreObstacle)
                {
                    layerMask = LayerMasks.enemyProjectileMaskIgnoreObstacleMask;
                    return;
                }
                layerMask = LayerMasks.enemyProjectileMaskAddGround;
            }
        }

        public override void Shot(Vector3 rayOffset)
        {
            // bulletSpeed is multiplied in place, so calling Shot twice without setting it again
            // applies the multiplier twice.
            bulletSpeed *= SingletonMonoBehaviour<PlayingManager>.Inst.Player.EnemyBulletSpeedMulti;
            base.Shot(rayOffset);
            if (homing != null)
            {
                // Homing receives the speed after scaling, because this call comes after the
                // multiplication.
                homing.SetTarget(SingletonMonoBehaviour<PlayingManager>.Inst.Player, bulletSpeed);
            }

            //予測円の大きさを弾の当たり判定に合わせる
            if (CircleRegion != null)
            {
                // The circle's x and z scale are set to the normal effect's sphere collider
                // radius, and y stays 1.
                var radius = effectSet.normalEffect.effect.GetComponent<SphereCollider>().radius;
                CircleRegion.localScale = new Vector3(radius, 1f, radius);
            }
        }

        protected override void RayOffsetInit()
        {
            base.RayOffsetInit();
            // Nothing more is done once a despawn has been requested.
            if (isDespawnCalled) return;
            //目の前に障害物があれば何もしない
            if (Physics.Raycast(transform.position, transform.forward, circleCastSize * 3f, LayerMasks.obstableMask)) return;

            //発射位置で重なっている当たり判定は当たったことにする
            var hitCount = Physics.SphereCastNonAlloc(transform.position, circleCastSize, transform.forward, hits, circleCastSize, LayerMasks.obstableMask);
            // The sweep spans only circleCastSize forward. Each match is stored in
            // hittedGameObjects, keyed by the object that GetBulletHitterGameObject returns.
            for (int i = 0; i < hitCount; i++)
            {
                if (hits[i].collider.gameObject.TryGetComponent<AttackHitter>(out var hitter) && !hitter.ignoreRayProjectile)
                {
                    var hitObject = GetBulletHitterGameObject(hitter);
                    hittedGameObjects[hitObject] = true;
                }
            }
        }

        /// <summary>
        /// 画面外で消えるまでの最低時間を設定する
        /// </summary>
        /// <param name="t"></param>
        public void SetDespawnMinTime(float t)
        {
            outsideDespawnMinTime = t;
        }

        public override void Despawn()
        {
            if (CircleRegion != null && CircleRegion.gameObject.activeSelf)
            {
                Pool.Effects.Despawn(CircleRegion);
            }
            base.Despawn();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Resetting these keeps a reused bullet from carrying over a previous shot's minimum
            // time or despawning a circle that belonged to that shot.
            outsideDespawnMinTime = 0f;
            CircleRegion = null;
        }
    }
}
