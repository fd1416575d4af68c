/*
 * Holds a Camera reference in its public cam field for other code to read.
 */
using UnityEngine;

namespace Alvimex {
	public class UICamera : MonoBehaviour {
		public Camera cam;
	}
}
