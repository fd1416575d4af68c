/*
 * Fires one missile after the start delay, aimed from the raw shotPoint along its right axis
 * without plane projection, and points it at the player when the projectile has a DesignatedHoming
 * component. Attack reactions fire before and after the end delay.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class EnemyHighMissileTrigger : EnemyGunTrigger
    {
        protected override IEnumerator Shot()
        {
            if (startDelayWait != null) yield return startDelayWait;

            ShotPosition = shotPoint.position;
            ShotForward = shotPoint.right;
            PlayMuzzleFlash();
            PlayLightEffect();

            var bullet = SpawnBullet();
            var p = bullet.GetComponent<EnemyProjectile>();
            p.bulletSpeed = bulletSpeed;
            p.Shot(GetRayOffset());
            if (p.TryGetComponent(out DesignatedHoming homing))
            {
                homing.SetTarget(SingletonMonoBehaviour<PlayingManager>.Inst.Player, bulletSpeed);
            }

            if (attackReaction != null) attackReaction.OnAttack(this);

            if (endDelayWait != null) yield return endDelayWait;
            if (attackReaction != null) attackReaction.OnAttackEnd(this);
        }
    }
}
