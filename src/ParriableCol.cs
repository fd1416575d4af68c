/*
 * Links a collider's object to the Parriable it belongs to.
 */
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// パリィした相手の本体
    /// </summary>
    public class ParriableCol : MonoBehaviour
    {
        public Parriable parriable;
    }
}
