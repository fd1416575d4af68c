/*
 * In Awake, gives projectiles with no layer mask set (a mask of 0) a default player-projectile
 * mask, which includes ground only when hitGround is set.
 */
using UnityEngine;

namespace Alvimex
{
    public class PlayerProjectile : RayProjectile
    {
        [SerializeField] private bool hitGround = default;

        protected override void Awake()
        {
            base.Awake();

            if (layerMask == 0)
            {
                if (hitGround)
                {
                    layerMask = LayerMasks.playerProjectileMaskAddGround;
                }
                else
                {
                    layerMask = LayerMasks.playerProjectileMask;
                }
            }
        }
    }
}
