/*
 * Base class for projectiles that move by velocity each frame and find hits by sphere-casting from
 * last frame's position to the current one, so fast bullets do not skip thin colliders. Shot
 * resets state for reuse, and Update moves and casts. RayShoot sorts hits by distance and passes
 * each to Hit and HitHook, and a hit that cannot be passed stops the bullet at the contact point
 * and despawns it. Despawn hides the hit-time objects and freezes movement before the base despawn
 * runs, optionally after a delay.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Alvimex
{
    public abstract class RayProjectile : DamageSource
    {
        [Header("RayProjectile")]
        [SerializeField] protected float circleCastSize = -1;
        public float bulletSpeed;
        public bool isBrakePenetrate;
        [SerializeField] protected GameObject[] deactivesWhenHit;
        [SerializeField] protected float despawnDurationFromHit;
        [SerializeField] protected TrailRenderer trailRenderer;
        [SerializeField] protected LayerMask layerMask; // 衝突用レイヤー
        public bool disableOutSideDespawn;
        /// <summary>
        /// Can be changed after Shot, since Update re-aims the transform along it every frame.
        /// </summary>
        public Vector3 Velocity { get; set; }
        
        // 状態
        protected Vector3 initialVelocity;
        protected Vector3 prePosition;
        protected bool isDespawnCalled;
        protected bool moveAndRayEnabled;
        protected bool rayEnabled;
        /// <summary>
        /// A fixed buffer of 10, so a cast touching more colliders reports at most 10 of them.
        /// </summary>
        protected RaycastHit[] hits = new RaycastHit[10];

        protected HitInfo hitInfo;

        protected Vector3 rayOffset;

        /// <summary>
        /// Margin passed to the room's outside check.
        /// </summary>
        protected float outsideDespawnRange = 5f;
        /// <summary>
        /// Outside-room despawn is skipped until existTime reaches this value, which is 0 by
        /// default.
        /// </summary>
        protected float outsideDespawnMinTime;
        public PenetrateLevels penetratedLevel = PenetrateLevels.EnemyPenetrate;
        /// <summary>
        /// Number of valid entries in hits after the latest cast; later entries hold data from
        /// earlier casts.
        /// </summary>
        protected int hitCount;


        public void Shot()
        {
            Shot(Vector3.zero);
        }
        
        /// <summary>
        /// Resets all per-shot state so a pooled instance can be fired again. With bulletSpeed 0 or
        /// less, Velocity is left as it was, which is zero after the last OnDisable.
        /// </summary>
        public virtual void Shot(Vector3 rayOffset)
        {
            this.rayOffset = rayOffset;
            if (bulletSpeed > 0)
            {
                initialVelocity = transform.forward * bulletSpeed;
                Velocity = initialVelocity;
            }

            foreach (var obj in deactivesWhenHit)
            {
                obj.SetActive(true);
            }
            
            if (trailRenderer != null)
            {
                // Clearing the trail stops it from drawing a streak from the previous pooled
                // position.
                trailRenderer.Clear();
            }
            
            isDespawnCalled = false;
            moveAndRayEnabled = rayEnabled = true;
            initPosition = prePosition = transform.position;
            // A nonzero offset triggers an immediate cast from that point to the spawn position
            // before the first frame. An offset exactly at the world origin is treated as no
            // offset.
            if (rayOffset != Vector3.zero)
            {
                RayOffsetInit();
            }
        }
        
        protected override void Update()
        {
            base.Update();

            // Falling below y = -1 despawns the bullet regardless of movement state.
            if (transform.position.y < -1f)
            {
                Despawn();
            }

            CheckOutsideDespawn();
            
            if (moveAndRayEnabled == false)
            {
                return;
            }

            // A zero velocity keeps the current facing, since it has no direction to normalize.
            if (Velocity != Vector3.zero)
            {
                transform.forward = Velocity.normalized;
            }

            transform.position += Velocity * Time.deltaTime;

            if (rayEnabled)
            {
                RayShoot();
            }

            // Updated only after the cast, so the next frame casts over exactly the segment just
            // travelled.
            prePosition = transform.position;
        }

        protected virtual void RayOffsetInit()
        {
            // Briefly moves the cast origin to the offset point, then restores it so Update's next
            // cast starts from the current position.
            prePosition = rayOffset;
            RayShoot();
            prePosition = transform.position;
        }

        protected virtual void RayShoot()
        {
            var distance = Vector3.Distance(prePosition, transform.position);
            // No movement means there is no segment to cast along.
            if (distance == 0)
            {
                return;
            }

            var dir = (transform.position - prePosition).normalized;
            // Casts a sphere of radius circleCastSize along the travelled segment, filtered by
            // layerMask.
            hitCount = Physics.SphereCastNonAlloc(prePosition, circleCastSize, dir, hits, distance, layerMask);
            
            // 距離でソート
            Array.Sort(hits, 0, hitCount, RaycastHitDistanceComparer.Inst);
            
            // 最も近くの物体から当たり判定を実行
            for (var i = 0; i < hitCount; i++)
            {
                // Cleared for each hit, so hitInfo only holds data when Hit reached ProcessHit for
                // this collider.
                hitInfo = null;
                var result = Hit(hits[i]);
                result = HitHook(hits[i],result);
                
                // A result of Can lets the loop continue to farther hits, while Cannot and
                // Platform stop the bullet.
                if (result == HitPenetrateType.Cannot || result == HitPenetrateType.Platform)
                {
                    // 壊せないオブジェクトに当たったらその位置で止まる
                    if (hits[i].distance != 0)
                    {
                        transform.position = hits[i].point;
                    }
                    Despawn();
                    // Returning at once keeps farther hits in this cast from being processed after
                    // despawn.
                    return;
                }
            }
        }

        /// <summary>
        /// 衝突したものに対して処理を行います。
        /// </summary>
        /// <param name="hit"></param>
        protected virtual HitPenetrateType Hit(RaycastHit hit)
        {
            //AttackHitterコンポーネントを検索
            if (!hit.collider.gameObject.TryGetComponent<AttackHitter>(out var bulletHitter))
            {
                // Colliders without an AttackHitter never stop the bullet.
                return HitPenetrateType.Can;
            }

            if (bulletHitter.ignoreRayProjectile)
            {
                return HitPenetrateType.Can;
            }

            // Hits are tracked per target object rather than per collider, so several hitter
            // colliders on one target register as one hit.
            var bulletHitterObj = GetBulletHitterGameObject(bulletHitter);
            if (IsAlreadyHit(bulletHitterObj))
            {
                return HitPenetrateType.Can;
            }
            
            // 無敵だったら貫通
            if (bulletHitter.targetBase != null && bulletHitter.targetBase.IsInvincible())
            {
                // An invincible target is passed through without being recorded, so the same
                // bullet can still hit it after invincibility ends.
                return HitPenetrateType.Can;
            }
            
            // Recorded before damage is processed, so any later cast touching this target passes
            // through it.
            hittedGameObjects[bulletHitterObj] = true;

            //ここのhitはAttackHitterコンポーネントの存在チェックのために扱っているため記載した次第
            hitInfo = new HitInfo(hit.distance == 0 ? transform.position : hit.point, -transform.forward, bulletHitter, this);
            BeforeHitProcess();
            bulletHitter.ProcessHit(hitInfo);

            //ブレーキ貫通するかを確認する変数がtrueでなけれほ　ブレーキで壊すことが出来なくなっている
            if (bulletHitter.brakableObject != null && isBrakePenetrate && damageSourceFlag.HasFlag(DamageSourceFlags.BrakeObject))
            {
                // A breakable object lets the bullet continue only when isBrakePenetrate is on and
                // the damage source carries the BrakeObject flag; otherwise the rules below
                // decide.
                return HitPenetrateType.Can;
            }
            
            if (bulletHitter.targetBase == null)
            {
                // プラットフォームの破壊あり
                return HitPenetrateType.Platform;
            }
            // プラットフォームに当たったら終了
            return bulletHitter.targetBase.CanPenetrate(penetratedLevel);
        }

        protected GameObject GetBulletHitterGameObject(AttackHitter bulletHitter)
        {
            if (bulletHitter.targetBase != null)
            {
                return bulletHitter.targetBase.gameObject;
            }
            return bulletHitter.gameObject;
        }

        /// <summary>
        /// Subclass hook to change the outcome after Hit; the default keeps it.
        /// </summary>
        protected virtual HitPenetrateType HitHook(RaycastHit hit, HitPenetrateType type)
        {
            return type;
        }

        protected virtual void BeforeHitProcess()
        {
        }

        protected virtual void CheckOutsideDespawn()
        {
            // With no current room, the outside check is skipped.
            if (PlayingManager.Inst.Room == null)
            {
                return;
            }
            
            if (disableOutSideDespawn)
            {
                return;
            }

            if (outsideDespawnMinTime > existTime)
            {
                return;
            }
            
            if (PlayingManager.Inst.Room.IsOutsideRoom(transform.position,outsideDespawnRange))
            {
                Despawn();
            }
        }

        public override void Despawn()
        {
            // Guards against repeated calls from the height, outside-room and hit paths, including
            // during a pending delayed despawn.
            if (despawned || isDespawnCalled)
            {
                return;
            }
            isDespawnCalled = true;
            foreach (var obj in deactivesWhenHit)
            {
                obj.SetActive(false);
            }
            moveAndRayEnabled = false;
            
            // With a delay, the bullet stays in place for despawnDurationFromHit, its trail still
            // visible, before the base despawn runs.
            if (despawnDurationFromHit > 0)
            {
                this.InvokeDelayTime(despawnDurationFromHit, base.Despawn);
            }
            else
            {
                base.Despawn();
            }
        }

        public bool IsDespawned()
        {
            // True as soon as a despawn is requested, even while the delay is still running.
            return despawned || isDespawnCalled;
        }

        private void OnDrawGizmos()
        {
            // サイズが負の場合は何も表示しない
            if (circleCastSize == -1)
            {
                return;
            }
            // Gizmosの基本の色の指定と球の描画
            Gizmos.color = new Color(1, 0, 0, 0.2f);
            Gizmos.DrawSphere(prePosition, circleCastSize);
            Gizmos.DrawSphere(transform.position, circleCastSize);

            // 実行中の場合はレイオフセットの表示
            if (Application.isPlaying)
            {
                Gizmos.color = new Color(1, 0, 0); // プレビュー色
                Gizmos.DrawCube(rayOffset, new Vector3(0.2f, 0.2f, 0.2f)); // 目印を描画
                Gizmos.color = new Color(0, 1, 0); // プレビュー色
                Gizmos.DrawCube(initPosition, new Vector3(0.2f, 0.2f, 0.2f)); // 目印を描画
            }
        }

        public override Vector3 GetDirection()
        {
            return transform.forward;
        }

        /// <summary>
        /// Stops movement and casting without despawning, and the next Shot turns them back on.
        /// </summary>
        public void DisableMoveAndRay()
        {
            moveAndRayEnabled = false;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Cleared on disable so a pooled bullet carries no leftover hit data or velocity into
            // its next Shot.
            hitInfo = null;
            Velocity = Vector3.zero;
        }
    }
}
