/*
 * Spins a GameObject's transform at rotationSpeed degrees per second in the chosen space, either
 * every frame or in one step for a given time.
 */
using UnityEngine;

namespace ObvaRo.FireBundle01
{
    public class Rotating : MonoBehaviour
    {
        // Rotation speed
        public Vector3 rotationSpeed = Vector3.zero;

        // Space in which to rotate
        public Space relativeTo = Space.Self;

        // Rotation per frame
        protected virtual void Update()
        {
            // Scaling by deltaTime keeps the turn rate independent of frame rate; with (0, 90, 0)
            // and a frame of 0.5 seconds, the object turns 45 degrees about Y.
            transform.Rotate(rotationSpeed * Time.deltaTime, relativeTo);
        }

        /// <summary>
        /// Applies the whole turn for the given time at once, so ForcedRotation(2) with (0, 90, 0)
        /// turns 180 degrees, on top of the turn Update makes each frame.
        /// </summary>
        public virtual void ForcedRotation(float time)
        {
            transform.Rotate(rotationSpeed * time, relativeTo);
        }
    }
}
