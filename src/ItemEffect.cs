/*
 * Keeps main hidden for delay seconds after the component starts, then shows it.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex {

    public class ItemEffect : MonoBehaviour {

        [SerializeField]
        private GameObject main;
        [SerializeField]
        private float delay;

        private IEnumerator Start() {
            main.SetActive(false);
            yield return new WaitForSeconds(delay);
            main.SetActive(true);
        }

        /// <summary>
        /// Start runs only once, so if the object is disabled during the wait, main is shown here
        /// to keep it from staying hidden.
        /// </summary>
        private void OnDisable() {
            if (!main.activeSelf) {
                main.SetActive(true);
            }
        }

    }

}
