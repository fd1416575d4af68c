/*
 * Fires shotNum fans of multiNum bullets from the raw shotPoint toward world left, all in one
 * frame because no cool time is awaited. Each round also restarts the Spine fire animation on
 * robokoGun. No attack reactions are called.
 */
using Spine.Unity;
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class EnemyPrologFakeTrigger : EnemyGunTrigger
    {
        //1射の弾数
        public int shotNum;

        //弾数
        public int multiNum;
        public int multiAngle;


        public SkeletonAnimation robokoGun;


        protected override IEnumerator Shot()
        {
            if (startDelayWait != null) yield return startDelayWait;
            if (chargeParticle != null) chargeParticle.gameObject.SetActive(false);

            for (var i = 0; i < shotNum; i++)
            {
                ShotPosition = shotPoint.position;
                ShotForward = Vector3.left;
                PlayMuzzleFlash();
                var tmpNum = multiNum;
                var extend = 0;
                // extend stays 0 here; with multiAngle 40 and multiNum 3, the fan is -20, 0 and 20
                // degrees.
                var startAngle = -multiAngle / 2;
                var div = tmpNum == 1 ? 0 : multiAngle / (tmpNum - 1);

                // Sets the clip on the Fire track without looping, replacing whatever plays on
                // that track.
                robokoGun.AnimationState.SetAnimation((int)RobokoNisaTrack.Fire, "Gun/Fire", false);

                for (var j = 0; j < tmpNum; j++)
                {
                    var bullet = SpawnBullet();
                    var p = bullet.GetComponent<EnemyProjectile>();
                    p.bulletSpeed = bulletSpeed;
                    p.transform.AddEulerAnglesY(startAngle + extend);
                    p.Shot(GetRayOffset());
                    startAngle += div;
                }
            }
        }
    }
}
