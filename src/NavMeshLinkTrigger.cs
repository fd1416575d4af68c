/*
 * While a grounded enemy that does not ignore floor gimmicks stands above this trigger, its
 * Pathfinder's AbilityPermitted is turned off. On leaving, it is turned back on for any enemy with
 * a Pathfinder, whatever that enemy's state.
 */
using UnityEngine;

namespace Alvimex
{
    public class NavMeshLinkTrigger : MonoBehaviour
    {
        private void OnTriggerStay(Collider other)
        {
            if (other.TryGetComponent(out Enemy enemy))
            {
                if (IsPathfinderOffable(enemy))
                {
                    enemy.Pathfinder.AbilityPermitted = false;
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.TryGetComponent(out Enemy enemy))
            {
                if (enemy.Pathfinder != null)
                {
                    enemy.Pathfinder.AbilityPermitted = true;
                }
            }
        }

        private bool IsPathfinderOffable(Enemy e)
        {
            return !e.Controller.IgnoreFloorGimmick && e.Controller.Grounded &&
                e.transform.position.y > transform.position.y &&
                e.Pathfinder != null;
        }
    }
}
