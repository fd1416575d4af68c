/*
 * A projectile that passes through anything without an AttackHitter, or whose hitter ignores ray
 * projectiles. Otherwise it stops and plays its hit effect as a damage area that carries the
 * bullet's damage, critical flag and force.
 */
using UnityEngine;

namespace Alvimex
{
    public class PlayerGunBulletExplosion : PlayerProjectile
    {
        protected override HitPenetrateType Hit(RaycastHit hit)
        {
            // 地面にあたったリエアクタブルバネとか
            if (!hit.collider.gameObject.TryGetComponent<AttackHitter>(out var hitter) || hitter.ignoreRayProjectile)
            {
                return HitPenetrateType.Can;
            }

            PlayDamageArea();

            return HitPenetrateType.Cannot;
        }
        public void PlayDamageArea()
        {
            var obj = effectSet.normalEffect.Play(transform.position, Vector3.forward);
            var area = obj.GetComponent<DamageArea>();
            area.DamageMulti = DamageMulti;
            area.baseDamage = baseDamage;
            area.IsCritical = IsCritical;
            area.hitForce = hitForce;
            area.ManualPlay();
        }
    }
}
