/*
 * Pushes the room's far z bound out by 5 after base Awake.
 */
using UnityEngine;

namespace Alvimex
{
    public class PreBossRoom : StageRoom
    {
        protected override void Awake()
        {
            base.Awake();
            maxCorner.z += 5f;
        }
    }
}
