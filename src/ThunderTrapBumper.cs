/*
 * Pushes a player standing in the trigger back along z, but only while the player is invincible
 * and not in dash invincibility.
 */
using UnityEngine;

namespace Alvimex
{
    public class ThunderTrapBumper : MonoBehaviour
    {
        [SerializeField] float impact;
        private void OnTriggerStay(Collider other)
        {
            if (!other.TryGetComponent(out Player player))
            {
                return;
            }
            if (player.IsDashInvinsible())
            {
                return;
            }
            if (!player.IsInvincible())
            {
                return;
            }
            player.Movement.StopMovementNoInertia();
            // Facing +z or sideways pushes toward -z; facing -z pushes toward +z.
            int dir = player.Direction.z >= 0 ? -1 : 1;
            player.Controller.AddForce(dir * Vector3.forward * impact);
        }
    }
}
