using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// Keeps this object on the target's position and rotation every frame; Sync does it at once.
    /// </summary>
    public class SyncTransform : MonoBehaviour
    {
        [SerializeField] private Transform target;
        [SerializeField] private bool syncRotation = true;

        private void LateUpdate()
        {
            Sync();
        }

        public void Sync()
        {
            transform.position = target.position;
            if (syncRotation)
            {
                transform.rotation = target.rotation;
            }
        }
    }
}
