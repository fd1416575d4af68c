using System.Collections;
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// Root object of a scene that is not a stage: once the common assets are loaded it runs
    /// OnLoad, which ends the fade of the transition that loaded the scene.
    /// </summary>
    public class SceneRoot : MonoBehaviour
    {
        protected virtual void Awake()
        {
            StartCoroutine(WaitLoad());
        }

        private IEnumerator WaitLoad()
        {
            yield return new WaitUntil(() => SingletonMonoBehaviour<GameManager>.Inst.IsCommonAssetLoaded);
            OnLoad();
        }

        protected virtual void OnLoad()
        {
            SingletonMonoBehaviour<TransitionManager>.Inst.FinishLoad();
        }
    }
}
