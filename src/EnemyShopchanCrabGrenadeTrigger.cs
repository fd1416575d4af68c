/*
 * Lobs grenades along parabolas onto rings of landing points beside originPoint and marks each
 * landing point with a pooled circle region. For ring j, nums[j] grenades spread over maxAngle
 * degrees at distance distances[j], with a flash, light effect, attack reaction and cool time per
 * ring. nums needs at least as many entries as distances.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class EnemyShopchanCrabGrenadeTrigger : EnemyGunTrigger
    {
        //着弾地点が円状になってるやつのプレハブ
        public Transform regionPrefab;

        //円の生成位置
        public Transform originPoint;

        //弾道の頂点の角度
        public int parabolaAngle;

        //円の生成される最大角度
        public int maxAngle;

        //奇数は中心から
        public int[] nums;


        public float[] distances;

        public Vector3 FixPos { get; set; }

        protected override IEnumerator Shot()
        {
            if (startDelayWait != null) yield return startDelayWait;

            ShotForward = shotPoint.right;
            ShotPosition = shotPoint.position;

            //それぞれを配置する範囲、数によって複数射出する
            for (var j = 0; j < distances.Length; j++)
            {
                //射出時エフェクト
                PlayMuzzleFlash();
                PlayLightEffect();

                for (var i = 0; i < nums[j]; i++)
                {
                    var bullet = SpawnBullet();
                    var gs = bullet.GetComponent<GravityScale>();

                    //円の範囲
                    var angle = nums[j] == 1 ? 0 : -maxAngle / 2 + i * maxAngle / (nums[j] - 1);
                    // Subtracting the rotated Vector3.forward places the ring on the -Z side of
                    // originPoint.
                    var dest = originPoint.position - Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward * distances[j];
                    dest = SingletonMonoBehaviour<PlayingManager>.Inst.Room.ClampRoomPos(dest);

                    // Solves for a launch velocity that reaches dest at parabolaAngle under
                    // gravity scaled by this bullet's GravityScale.
                    var vel = Utils.GetParabolaVelocityAngleFix(ShotPosition, dest, parabolaAngle, Physics.gravity.y * gs.gravityScale);


                    if (bullet.TryGetComponent<EnemyProjectile>(out var ep))
                    {
                        var region = Pool.Effects.Spawn(regionPrefab, dest, Quaternion.identity);
                        ep.CircleRegion = region;
                        // Velocity is assigned after Shot, so the arc is the last value this code
                        // sets.
                        ep.Shot();
                        ep.Velocity = vel;
                    }
                }

                if (attackReaction != null) attackReaction.OnAttack(this);

                if (coolTimeWait != null) yield return coolTimeWait;
            }

            if (endDelayWait != null) yield return endDelayWait;
            if (attackReaction != null) attackReaction.OnAttackEnd(this);
        }
    }
}
