/*
 * Holds serialized per-sign settings: sort order, stand and gear positions, and two hooks. OnStand
 * shows standOnObj and OnGear hides each of gearOffObjs, and each hook does nothing when its field
 * is null.
 */
using UnityEngine;

namespace Alvimex
{
    [System.Serializable]
    public class SignData
    {
        public int gearSortOrder = 20;
        [VectorXZ] public Vector3 standPos;
        [VectorXZ] public Vector3 gearPos;
        public bool isSkew;
        [SerializeField] private GameObject standOnObj;
        [SerializeField] private GameObject[] gearOffObjs;

        public void OnStand()
        {
            if (standOnObj != null)
            {
                standOnObj.SetActive(true);
            }
        }

        public void OnGear()
        {
            if (gearOffObjs != null)
            {
                foreach (var obj in gearOffObjs)
                {
                    obj.SetActive(false);
                }
            }
        }
    }
}
