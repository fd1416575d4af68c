/*
 * Switches between two objects, so after either call exactly one of normal and skew is active.
 */
using UnityEngine;

namespace Alvimex
{
    public class SignStand : MonoBehaviour
    {
        [SerializeField]
        private GameObject normal = null;
        [SerializeField]
        private GameObject skew = null;

        public void SetNormal()
        {
            normal.SetActive(true);
            skew.SetActive(false);
        }

        public void SetSkew()
        {
            normal.SetActive(false);
            skew.SetActive(true);
        }
    }
}
