using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// Marks the volume that confines the boss room's sub camera.
    /// </summary>
    public class BossRoomConfiner : MonoBehaviour
    {
    }
}
