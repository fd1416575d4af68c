/*
 * Fires shotNum rounds of ShoutDistortion objects fanned over multiAngle degrees around the
 * horizontal direction from the shot point to the player. Each object gets a destination distance
 * units ahead. The light, flash and attack reaction play once per round, with rounds separated by
 * coolTime.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class EnemyShoutDistortionTrigger : EnemyGunTrigger
    {
        //1射の弾数
        public int shotNum;

        //弾数
        public int multiNum;
        public int multiAngle;
        public float distance;

        protected override IEnumerator Shot()
        {
            if (startDelayWait != null) yield return startDelayWait;
            
            for (var i = 0; i < shotNum; i++)
            {
                CalcShotVector();
                PlayLightEffect();
                PlayMuzzleFlash();
                var tmpNum = multiNum;
                var startAngle = -multiAngle / 2;
                var div = tmpNum == 1 ? 0 : multiAngle / (tmpNum - 1);

                for (var j = 0; j < tmpNum; j++)
                {
                    var bullet = SpawnBullet();
                    var p = bullet.GetComponent<ShoutDistortion>();

                    // Flattening both points to the XZ plane keeps the aim horizontal.
                    var veloDir = ShotPosition;
                    veloDir.y = 0;

                    p.transform.forward = SingletonMonoBehaviour<PlayingManager>.Inst.Player.transform.GetXZPosition() - veloDir;
                    p.transform.AddEulerAnglesY(startAngle);
                    // Reading forward back gives a unit vector, so the destination lies exactly
                    // distance units from the spawned position.
                    p.SetDest(p.transform.position + p.transform.forward * distance);
                    startAngle += div;
                }

                if (attackReaction != null) attackReaction.OnAttack(this);

                if (coolTimeWait != null) yield return coolTimeWait;
            }

            if (endDelayWait != null) yield return endDelayWait;
            if (attackReaction != null) attackReaction.OnAttackEnd(this);
        }
    }
}
