using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// Turns a Roboko's head and eye toward the player while enabled; Disable puts them back to
    /// their rest rotation.
    /// </summary>
    public class RobokoHeadAndEye : MonoBehaviour
    {
        [SerializeField] private Transform head;
        [SerializeField] private Transform eye;
        [SerializeField] private float maxHeadAngle = 20f;
        [SerializeField] private float maxEyeAngle = 30f;

        private Quaternion headRest;
        private Quaternion eyeRest;
        private bool isEnabled;

        private void Awake()
        {
            if (head != null) headRest = head.localRotation;
            if (eye != null) eyeRest = eye.localRotation;
        }

        public void Enable()
        {
            isEnabled = true;
        }

        public void Disable()
        {
            isEnabled = false;
            if (head != null) head.localRotation = headRest;
            if (eye != null) eye.localRotation = eyeRest;
        }

        private void LateUpdate()
        {
            if (!isEnabled || !SingletonMonoBehaviour<PlayingManager>.Exist() || SingletonMonoBehaviour<PlayingManager>.Inst.Player == null)
            {
                return;
            }

            // The angle to the player on screen (x and z of the ground plane), mirrored when the
            // body faces left.
            var diff = SingletonMonoBehaviour<PlayingManager>.Inst.Player.transform.position - transform.position;
            float angle = Mathf.Atan2(diff.z, Mathf.Abs(diff.x)) * Mathf.Rad2Deg;
            Turn(head, headRest, angle, maxHeadAngle);
            Turn(eye, eyeRest, angle, maxEyeAngle);
        }

        private void Turn(Transform t, Quaternion rest, float angle, float max)
        {
            if (t == null)
            {
                return;
            }

            t.localRotation = rest * Quaternion.Euler(0f, 0f, Mathf.Clamp(angle, -max, max));
        }
    }
}
