/*
 * Awake leaves exactly one of this object and other active, choosing this one when
 * Utils.Lottery(lottery) returns true.
 */
using UnityEngine;

namespace Alvimex
{
    public class OnOffObject : MonoBehaviour
    {
        [SerializeField]
        private GameObject other = null;
        [SerializeField]
        private int lottery = 50;

        private void Awake()
        {
            if (Utils.Lottery(lottery))
            {
                gameObject.SetActive(true);
                other.SetActive(false);
            }
            else
            {
                gameObject.SetActive(false);
                other.SetActive(true);
            }
        }
    }
}
