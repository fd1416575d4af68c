/*
 * Decides once, on Awake, whether its own GameObject stays active, using activePercent as the
 * chance.
 */
using UnityEngine;

namespace Alvimex
{
    public class ActiveRandom : MonoBehaviour
    {
        [SerializeField]
        private int activePercent;

        private void Awake()
        {
            gameObject.SetActive(Utils.Lottery(activePercent));
        }
    }
}
