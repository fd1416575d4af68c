/*
 * Swaps the post-processing profile on this object's Volume and sets the profile's Vignette
 * intensity, pushing each change to the camera through UpdateVolumeStack. SetVignette keeps the
 * intensity it replaced, so ResetVignette and OnDestroy can put it back.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace Alvimex 
{
    public class VolumeManager : SingletonMonoBehaviour<VolumeManager>
    {
        private Volume volume;
        private Vignette vignette;
        private float defaultVignetteIntensity;
        protected override void Awake()
        {
            base.Awake();

            volume = GetComponent<Volume>();
        }

        public void SetProfile(VolumeProfile profile)
        {
            // null ならstageのプロファイルにしておく
            if (profile == null)
            {
                // PlayingManager applies the stage profile in place of a null one.
                PlayingManager.Inst.SetVolumeProfile();
            }
            else
            { 
                volume.profile = profile;
            }
            CameraManager.Inst.Camera.UpdateVolumeStack();
        }

        public void SetVignette(float intensity)
        {
            // Looks the Vignette up again when none is cached or the profile has changed, first
            // restoring the old one's intensity.
            if (vignette == null || !volume.profile.components.Contains(vignette))
            {
                if (vignette != null)
                {
                    vignette.intensity.value = defaultVignetteIntensity;
                }
                // The new profile must contain a Vignette, since the next lines read it.
                volume.profile.TryGet(out vignette);
            }
            // Each call stores the current value, so with a default of 0.3, calling Set(0.5) and
            // then Set(0.7) leaves 0.5 for ResetVignette to restore.
            defaultVignetteIntensity = vignette.intensity.value;
            vignette.intensity.value = intensity;
            CameraManager.Inst.Camera.UpdateVolumeStack();
        }

        public void ResetVignette()
        {
            vignette.intensity.value = defaultVignetteIntensity;
            CameraManager.Inst.Camera.UpdateVolumeStack();
        }

        void OnDestroy()
        {
            if (vignette != null)
            {
                vignette.intensity.value = defaultVignetteIntensity;
            }
        }
    }
}
