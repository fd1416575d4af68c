/*
 * Enemy projectile whose ray offset setup is overridden to do nothing.
 */
using UnityEngine;

namespace Alvimex
{
    public class DashTouchDamage : EnemyProjectile
    {
        protected override void RayOffsetInit()
        {
        }
    }
}
