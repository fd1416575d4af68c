/*
 * Stores an inspector-set array of positions; it has no behavior.
 */
using UnityEngine;

namespace Alvimex
{
    public class WayPoints : MonoBehaviour
    {
        public Vector3[] points;
    }
}
