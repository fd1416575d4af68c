/*
 * While a collider stays in the trigger, pushes it along this object's right axis by power. A
 * TopDownController3D is pushed only when grounded, above the trigger and not ignoring floor
 * gimmicks; otherwise a MovableObject on the collider is pushed.
 */
using UnityEngine;

namespace Alvimex
{
    public class TargetMover : MonoBehaviour
    {

        [SerializeField]
        private float power;

        private void OnTriggerStay(Collider other)
        {
            if (other.TryGetComponent(out TopDownController3D controller) &&
                !controller.IgnoreFloorGimmick && controller.Grounded &&
                controller.transform.position.y > transform.position.y)
            {
                controller.AddForce(transform.right * power);
            }
            else if (other.TryGetComponent(out MovableObject movable))
            {
                movable.AddForce(transform.right * power);
            }
        }
    }
}
