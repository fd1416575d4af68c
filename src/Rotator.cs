using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// Spins this object by degreePerSec (per local axis) every frame.
    /// </summary>
    public class Rotator : MonoBehaviour
    {
        public Vector3 degreePerSec;

        private void Update()
        {
            transform.Rotate(degreePerSec * Time.deltaTime);
        }
    }
}
