/*
 * Projectile that follows one ReflectThunder line to a fixed end point. Each ray step pulls the
 * line's start along with it, so the line shrinks behind the projectile. When it passes the end
 * point it snaps there, hides the line, notifies ReflectThunder and despawns. SetInfo must be
 * called before Shot.
 */
using UnityEngine;

namespace Alvimex
{
    public class ThunderProjectile : EnemyProjectile
    {
        ReflectThunder reflectThunder;
        Vector3 endPos;
        LineRenderer line;
        bool isIgnoreAll;
        public void SetInfo(Vector3 endPos, LineRenderer line, ReflectThunder reflectThunder)
        {
            this.reflectThunder = reflectThunder;
            this.endPos = endPos;
            this.line = line;
            // This flag is reset on every reuse, so ignoring all hits after touching a shield
            // lasts for one flight only.
            isIgnoreAll = false;
        }

        protected override void RayShoot()
        {
            var isReachPoint = false;
            line.SetPosition(0, transform.position);
            // A negative dot means the end point is now behind the projectile; facing +Z with the
            // end one unit behind gives -1.
            if (Vector3.Dot(transform.forward, endPos - transform.position) < 0)
            {
                transform.position = endPos;
                isReachPoint = true;
            }
            base.RayShoot();
            if (isReachPoint)
            {
                line.enabled = false;
                reflectThunder.OnReachPoint();
                Despawn();
            }
        }
        protected override HitPenetrateType Hit(RaycastHit hit)
        {
            if (isIgnoreAll)
            {
                return HitPenetrateType.Can;
            }
            return base.Hit(hit);
        }
        protected override HitPenetrateType HitHook(RaycastHit hit, HitPenetrateType type)
        {
            if (hit.collider.gameObject.layer == LayerMasks.playerShieldLayer)
            {
                isIgnoreAll = true;
            }
            // Always returns Can, so the projectile passes through whatever it hits, and a
            // player-shield hit also switches later hits to be ignored.
            return HitPenetrateType.Can;
        }
        public override void Despawn()
        {
            base.Despawn();
            // The line is hidden on every despawn, not only when the projectile reaches its end
            // point.
            line.enabled = false;
        }
    }

}
