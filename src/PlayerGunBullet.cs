/*
 * Base behavior for player gun bullets. Each hit clears the platform-sound flag and, for a Can or
 * Cannot result, tries Reflect. A reflection sends the bullet from the hit position toward a
 * random other enemy in the room that has a clear line, halves damage by default and uses up one
 * of ReflectableCount. Shot resets the per-shot flags, and isReflected also turns off hit stop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
    public class PlayerGunBullet : PlayerProjectile
    {
        /// <summary>
        /// Shared by every gun bullet as a reusable scratch list for shuffling the enemy order.
        /// </summary>
        protected static List<int> randomIndexes;
        protected static readonly float reflectRange = 100;

        public int ReflectableCount { get; set; }
        public int ReflectDivider { get; set; } = 2;
        protected bool needPlatformHitSound = default;
        protected bool isReflected = default;

        protected override void Awake()
        {
            base.Awake();

            // Set after base.Awake so that it replaces the base despawn distance.
            outsideDespawnRange = 10f;
        }

        public override void Shot(Vector3 rayOffset)
        {
            needPlatformHitSound = true;
            isReflected = false;

            base.Shot(rayOffset);
        }

        protected override HitPenetrateType HitHook(RaycastHit hit, HitPenetrateType type)
        {
            needPlatformHitSound = false;
            if (type == HitPenetrateType.Can || type == HitPenetrateType.Cannot)
            {
                if (Reflect())
                {
                    // A reflected bullet keeps flying, so the hit is reported as passable.
                    return HitPenetrateType.Can;
                }
            }

            return type;
        }

        protected bool CanReflect()
        {
            // 対象が全反射対象でなければ処理終わり
            if (hitInfo == null || hitInfo.hitter == null || !(hitInfo.hitter.targetBase is Enemy))
            {
                return false;
            }

            if (hitInfo.hitter.targetBase.guardLevel == GuardLevels.NoPenetrate)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 反射処理
        /// </summary>
        /// <returns>反射したかどうか</returns>
        protected virtual bool Reflect()
        {
            if (!CanReflect() || ReflectableCount <= 0)
            {
                return false;
            }

            // その他の敵がいなければ処理終わり
            var list = SingletonMonoBehaviour<PlayingManager>.Inst.Room.GetEnemies(true);
            if (list == null || list.Count == 0 || list.Count == 1 && list[0] == hitInfo.hitter.targetBase)
            {
                return false;
            }

            // 発射庫を当たったところにしてから照射
            transform.position = hitInfo.pos;

            // ランダムに反射対象を射撃方向を決める
            if (randomIndexes == null)
            {
                randomIndexes = new List<int>(5);
            }
            randomIndexes.Clear();

            for (var i = 0; i < list.Count; ++i)
            {
                randomIndexes.Add(i);
            }
            randomIndexes.Shuffle();

            Vector3 reflectDir = Vector3.zero;

            for (var i = 0; i < list.Count; ++i)
            {
                var target = list[randomIndexes[i]];
                if (hitInfo.hitter.targetBase == target)
                {
                    continue;
                }

                var enemyPos = target.center.position;
                var beTargeted = (enemyPos - transform.position).normalized;

                if (Physics.SphereCast(transform.position, GetCastSize(), beTargeted, out var castHit, reflectRange, LayerMasks.obstableMask))
                {
                    // An obstacle nearer than the enemy blocks the shot: that direction is kept as
                    // a fallback and the next enemy is tried.
                    if (Vector3.Distance(transform.position, enemyPos) > Vector3.Distance(transform.position, castHit.point))
                    {
                        reflectDir = beTargeted;
                        continue;
                    }
                }

                SetReflectBullet(beTargeted);
                return true;
            }

            // Reached only when every candidate was blocked; the bullet then heads toward the last
            // blocked enemy in the shuffled order.
            SetReflectBullet(reflectDir);
            return true;
        }

        protected virtual void SetReflectBullet(Vector3 dir)
        {
            isReflected = true;
            // The speed is the larger of the GunReflect skill's fVal1 and bulletSpeed, and
            // initPosition is moved to the hit position.
            Velocity = dir * Math.Max(SkillLoader.GetSkillSetting(SkillIds.GunReflect).fVal1, bulletSpeed);
            initPosition = transform.position;
            // For example, with ReflectDivider 2, a multiplier of 1 becomes 0.5, then 0.25 after a
            // second reflection.
            DamageMulti /= ReflectDivider;
            ReflectableCount--;

            // 当たった人から反射先も当たり判定でるので、不正を防ぐために当たった対象を当たり判定なしに設定
            hittedGameObjects.Clear();
            hittedGameObjects[GetBulletHitterGameObject(hitInfo.hitter)] = true;
        }

        private float GetCastSize()
        {
            // A circleCastSize of -1 means no size is set, so a 0.1 radius is used for the line
            // check.
            if (circleCastSize != -1)
            {
                return circleCastSize;
            }
            else
            {
                return 0.1f;
            }
        }

        /// <summary>
        /// Marks obj as already hit so that this bullet ignores it.
        /// </summary>
        public void AddHittedGameObjects(GameObject obj)
        {
            hittedGameObjects[obj] = true;
        }

        public override bool NeedPlatformSound()
        {
            return needPlatformHitSound;
        }

        public override bool IsNoHitStop()
        {
            return base.IsNoHitStop() || isReflected;
        }
    }
}
