/*
 * Scene root for the ending: it loads the main prefab asynchronously, shows the results canvas
 * with the staff roll hidden, and starts the staff roll when OnFinishResult is called.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class StaffRollScene : SceneRoot
    {
        private StaffRollCanvas staffRollCanvas;
        private ResultCanvas resultCanvas;

        protected override void Awake()
        {
            // The transition duration is set before base.Awake runs.
            TransitionManager.Inst.TransDuration = 0.5f;
            base.Awake();
        }

        protected override void OnLoad()
        {
            base.OnLoad();
            StartCoroutine(Load());
        }

        private IEnumerator Load()
        {
            AssetManager.Load<GameObject>("StaffRollSceneMain");
            // Instantiation waits until AssetManager reports every requested asset loaded.
            yield return new WaitUntil(()=>AssetManager.IsAllLoaded());

            var instance = Instantiate(AssetManager.Get<GameObject>("StaffRollSceneMain"), transform);
            // The child canvases are found by exact name, so renaming them in the prefab breaks
            // this lookup.
            staffRollCanvas = instance.transform.Find("StaffRollCanvas").GetComponent<StaffRollCanvas>();
            resultCanvas = instance.transform.Find("ResultCanvas").GetComponent<ResultCanvas>();
            
            staffRollCanvas.gameObject.SetActive(false);
            InputManager.Inst.ToggleCursorConfined(false);
            // Skip is enabled here because StaffRollCanvas only reacts to it while enabled.
            InputManager.Inst.Skip.Enable();
            resultCanvas.gameObject.SetActive(true);
        }

        public void OnFinishResult()
        {
            staffRollCanvas.gameObject.SetActive(true);
            staffRollCanvas.StartStaffRoll();
        }
    }
}
