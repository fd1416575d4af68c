/*
 * Fills the space ahead of a template fog object with num evenly spaced copies along +Z, parented
 * to this transform.
 */
using UnityEngine;

namespace Alvimex
{
    public class LastBossRoadFog : MonoBehaviour
    {
        [SerializeField]
        private float distance;
        [SerializeField]
        private int num;
        [SerializeField]
        private GameObject fog;

        private void Awake()
        {
            // The distance is divided into num + 1 gaps, so copies never sit on either end.
            // Distance 10 with num 4 gives copies at +2, +4, +6 and +8.
            float space = distance / (num + 1);
            for (int i = 0; i < num; i++)
            {
                var tmpFog = Instantiate(fog, transform);
                tmpFog.transform.position = fog.transform.position + Vector3.forward * space * (i + 1);
            }
        }
    }
}
