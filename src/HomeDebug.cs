/*
 * Runs before nearly everything else: it deactivates root objects named Home or Prolog, resets
 * PlayCount to 0 and marks the stage type as Home.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Alvimex
{
    [DefaultExecutionOrder(-100000000)]
    public class HomeDebug : MonoBehaviour
    {
        void Awake()
        {
            Scene scene = SceneManager.GetActiveScene();
            foreach (GameObject s in scene.GetRootGameObjects())
            {
                if (s.name == "Home" || s.name == "Prolog")
                {
                    s.gameObject.SetActive(false);
                }
            }

            SaveManager.Inst.Game.PlayCount = 0;

            SingletonMonoBehaviour<GameManager>.Inst.StageType = StageTypes.Home;
        }

        void Start()
        {

        }

        void Update()
        {

        }
    }
}
