/*
 * Runs in edit and play mode, holding a private room array and index.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Alvimex.KdDebug
{    
    [ExecuteAlways]
    public class BattleTestRoomSelector : MonoBehaviour
    {
        private RoomBase[] rooms;
        private int current;

    }
}
