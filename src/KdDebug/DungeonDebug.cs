/*
 * Memberless MonoBehaviour whose execution order -10 runs it before default-order scripts.
 */
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;

namespace Alvimex.KdDebug
{
    [DefaultExecutionOrder(-10)]
    public class DungeonDebug : MonoBehaviour
    {


    }
}
