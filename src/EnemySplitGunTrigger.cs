/*
 * Adds nothing to EnemyMultiGunTrigger and fires its fans unchanged.
 */
using UnityEngine;

namespace Alvimex
{
    public class EnemySplitGunTrigger : EnemyMultiGunTrigger
    {
    }
}
