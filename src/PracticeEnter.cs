using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// in/out of practice event
    /// </summary>
    public class PracticeEnter : MonoBehaviour
    {
        [SerializeField] private Home home;

        // True when entering True when exiting
        [SerializeField] private bool isEnter;

        private void OnTriggerEnter(Collider other)
        {
            // Only the player triggers this; other colliders are ignored.
            if (!other.TryGetComponent<Player>(out var player)) return;

            // One component is used for both edges of the area; Home's flags ignore a repeated
            // enter or leave.
            if (isEnter)
            {
                home.EnterPractice();
            }
            else
            {
                home.LeavePractice();
            }
        }
    }
}
