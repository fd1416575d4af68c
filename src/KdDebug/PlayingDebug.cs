/*
 * Memberless MonoBehaviour with no execution-order attribute.
 */
using UnityEngine;
using UnityEngine.InputSystem.XInput;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;

namespace Alvimex.KdDebug
{
    public class PlayingDebug : MonoBehaviour
    {


   
    }
}
