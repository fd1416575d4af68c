/*
 * Passes trigger entries by a Player that is not really dead on to the linked Entrance.
 */
using UnityEngine;

namespace Alvimex
{
    public class EntranceMoveCol : MonoBehaviour {
        [SerializeField]
        private Entrance entrance;

        private void OnTriggerEnter(Collider other) {
            if (other.TryGetComponent<Player>(out var player) && !player.IsReallyDead()) {
                entrance.OnTriggerMoveCol();
            }
        }
    }
}
