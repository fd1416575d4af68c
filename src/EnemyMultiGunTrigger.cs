/*
 * Fires shotNum rounds, each a fan of multiNum bullets spread over multiAngle degrees around the
 * computed aim. Each bullet can get a random jitter, and alternate rounds can be staggered.
 * Subclasses adjust each bullet through SetBulletHook before it launches. Attack reactions fire
 * after every round and once more after the end delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
    public class EnemyMultiGunTrigger : EnemyGunTrigger
    {
        //1射の弾数
        public int shotNum;

        //ランダムな方向にも飛ぶように
        public int randomDegree;

        //弾数
        public int multiNum;
        public int multiAngle;
        public bool isChangeMultiNum;

        protected override IEnumerator Shot()
        {
            if (startDelayWait != null) yield return startDelayWait;
            if (chargeParticle != null) chargeParticle.gameObject.SetActive(false);

            for (var i = 0; i < shotNum; i++)
            {
                CalcShotVector();
                PlayLightEffect();
                PlayMuzzleFlash();
                var tmpNum = multiNum;
                var extend = 0;
                // This is integer math: multiAngle 60 and multiNum 4 give startAngle -30 and div
                // 20, so the bullets go at -30, -10, 10 and 30 degrees.
                var startAngle = -multiAngle / 2;
                var div = tmpNum == 1 ? 0 : multiAngle / (tmpNum - 1);
                if (isChangeMultiNum)
                {
                    // Odd rounds shift the whole fan by half a step, for example 10 degrees, so
                    // their bullets fall between the previous round's.
                    if (i % 2 == 1) extend = div / 2;
                }

                for (var j = 0; j < tmpNum; j++)
                {
                    var bullet = SpawnBullet();
                    var p = bullet.GetComponent<EnemyProjectile>();
                    p.bulletSpeed = bulletSpeed;
                    if (randomDegree > 0)
                    {
                        // The range is integer, so the jitter runs from -randomDegree to
                        // randomDegree - 1.
                        var randomAngle = UnityEngine.Random.Range(-randomDegree, randomDegree);
                        p.transform.AddEulerAnglesY(randomAngle);
                    }

                    p.transform.AddEulerAnglesY(startAngle + extend);

                    SetBulletHook(p, j);

                    p.Shot(GetRayOffset());
                    startAngle += div;
                }

                if (attackReaction != null) attackReaction.OnAttack(this);

                if (coolTimeWait != null) yield return coolTimeWait;
            }

            if (endDelayWait != null) yield return endDelayWait;
            if (attackReaction != null) attackReaction.OnAttackEnd(this);
        }

        /// <summary>
        /// Called once per bullet with its index in the fan, after rotation and before Shot.
        /// </summary>
        protected virtual void SetBulletHook(EnemyProjectile p, int index)
        {

        }
    }
}
