/*
 * Pushes controllers and MovableObjects in the trigger around this object's centre, under the same
 * controller conditions as TargetMover, so they circle it.
 */
using UnityEngine;


namespace Alvimex
{
    public class TargetRoundMover : MonoBehaviour
    {

        [SerializeField]
        private float power;

        private void OnTriggerStay(Collider other)
        {
            if (other.TryGetComponent(out TopDownController3D controller) &&
                !controller.IgnoreFloorGimmick && controller.Grounded &&
                controller.transform.position.y > transform.position.y)
            {
                controller.AddForce(GetForce(controller.transform));
            }
            else if (other.TryGetComponent(out MovableObject movable))
            {
                movable.AddForce(GetForce(movable.transform));
            }
        }

        private Vector3 GetForce(Transform target)
        {
            Vector3 pos = target.GetXZPosition();
            Vector3 center = transform.GetXZPosition();

            Vector3 dir = (pos - center).normalized;

            Vector2 ver = Vector2.Perpendicular(new Vector2(dir.x, dir.z));

            float distance = Vector3.Distance(pos, center);


            // The push is tangent to the circle around the centre and grows with distance, like a
            // turning disc. Example: a target 2 units along +x gives dir (1, 0), and Perpendicular
            // turns that into (0, 1), so the force is (0, 0, 2 × power). At the exact centre the
            // force is zero.
            return new Vector3(ver.x, 0, ver.y) * power * distance;
        }
    }
}
