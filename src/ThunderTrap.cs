/*
 * An area that applies continuous damage and also knocks the player back along world Z when the
 * player is caught and was not invincible.
 */
using UnityEngine;

namespace Alvimex
{
    public class ThunderTrap : ContinuousDamageArea
    {
        protected override void Damage(Collider other)
        {
            Player player = SingletonMonoBehaviour<PlayingManager>.Inst.Player;
            // Read before base.Damage so the test reflects the state before this hit is applied.
            bool invincible = player.IsInvincible();

            base.Damage(other);

            if (invincible)
            {
                return;
            }

            if (!other.TryGetComponent(out AttackHitter ah))
            {
                return;
            }

            if(ah.targetBase != player)
            {
                return;
            }
            //引っかかったらノックバック（爆風:konck back as blast)
            int dirZ = player.Direction.z >= 0.0f ? -1 : 1;
            player.Controller.ResetImpact();
            player.Controller.Impact(dirZ * Vector3.forward, 20f);
        }
    }
}
