/*
 * Fires shotNum rounds of multiNum bullets, each turned by a random angle whose size an
 * AnimationCurve shapes, so the curve decides how tightly bullets cluster around the aim.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class EnemyNormalProbabilityTrigger : EnemyGunTrigger
    {
        public AnimationCurve curve;
        public int shotNum;
        public int multiNum;
        public int angle; //全体の角度

        protected override IEnumerator Shot()
        {
            if (startDelayWait != null) yield return startDelayWait;

            for (var i = 0; i < shotNum; i++)
            {
                CalcShotVector();
                PlayMuzzleFlash();

                for (var j = 0; j < multiNum; j++)
                {
                    var bullet = SpawnBullet();
                    var p = bullet.GetComponent<EnemyProjectile>();
                    p.bulletSpeed = bulletSpeed;


                    float GetRandomAngle()
                    {
                        var min = 0.0f;
                        // The curve needs at least one key, because time is sampled from 0 up to
                        // the last key's time.
                        float max = curve.keys[curve.length - 1].time;
                        var time = UnityEngine.Random.Range(min, max);
                        // angle / 2 is integer division. With angle 60, a curve value of 1 gives
                        // 30 - 30 = 0 (on the aim) and 0 gives -30, before the result is
                        // multiplied by Utils.GetRandomDir().
                        var d = angle / 2 * curve.Evaluate(time);
                        return Utils.GetRandomDir() * (d - angle / 2);
                    }

                    p.transform.AddEulerAnglesY(GetRandomAngle());
                    p.Shot(GetRayOffset());
                }

                if (coolTimeWait != null) yield return coolTimeWait;
            }

            if (endDelayWait != null) yield return endDelayWait;
            if (attackReaction != null) attackReaction.OnAttackEnd(this);
        }
    }
}
