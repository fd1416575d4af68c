/*
 * Timeline hook that calls the player's Win with true.
 */
using UnityEngine;

namespace Alvimex.Timeline
{
    public class PlayerAnime : MonoBehaviour
    {
        public void Win()
        {
            PlayingManager.Inst.Player.Win(true);
        }
    }
}
