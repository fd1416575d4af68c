/*
 * Shared setup for scripted memory cutscenes: Start applies a volume profile, snaps the camera to
 * a fixed point with zero blend, hides the HUD, then waits briefly and fades the screen in.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Rendering;

namespace Alvimex
{
    /// <summary>
    /// Memory Event base class
    /// </summary>
    public class MemoryScene : MonoBehaviour
    {
        [SerializeField] Transform cameraPoint;
        [SerializeField] VolumeProfile volume;
        
        public PrologTalkFellow PrologTalkFellow { get; set; }


        protected virtual IEnumerator Start()
        {
            VolumeManager.Inst.SetProfile(volume);

            CameraManager.Inst.SetDefaultBlendTime(0);
            CameraManager.Inst.EnableSubVCam(cameraPoint);

            GUIManager.Inst.ToggleHUD(false);

            yield return new WaitForSeconds(0.2f);
            yield return ScreenEffect.Inst.FadeReset(0.5f);
        }

        /// <summary>
        /// Close the event
        /// </summary>
        protected void Return()
        {
            // Hands control back to the assigned PrologTalkFellow, which must be set before a
            // subclass calls this.
            PrologTalkFellow.ReturnFromMemory();
        }
    }
}
