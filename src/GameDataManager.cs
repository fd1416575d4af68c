/*
 * Holds the player's saved settings (audio, display, frame rate, camera shake, stick input,
 * language, key bindings) as serializable classes with defaults. Validate pulls loaded values back
 * into their legal ranges.
 */
using UnityEngine;

namespace Alvimex
{
    [System.Serializable]
    public class GlobalData
    {
        public VolumeSetting volume = new VolumeSetting();
        public bool useMouseWheel = true;
        public bool isFullScreen = true;
        /// <summary>
        /// Defaults to the last entry of Consts.resolutionSet.
        /// </summary>
        public int resolutionIndex = Consts.resolutionSet.Length - 1;
        public int qualityLevel = 1;
        public int vSyncCount = 1;
        public int targetFpsIndex = 1;
        public int shakeGain = 100;
        public int stickSensitivity = Consts.defaultSensitivity;
        public int leftStickDeadZone = Consts.defaultDeadZoneL;
        public int rightStickDeadZone = Consts.defaultDeadZoneR;

        public bool initialized;
        public Languages lang;
        public string keyConfigJson;
        public bool isShowPlaytime = false;

        /// <summary>
        /// Clamps every numeric setting to its range and replaces a null volume object, so values
        /// from an old or edited save cannot index past the Consts tables. For example, shakeGain
        /// 150 becomes 100 and targetFpsIndex -1 becomes 0.
        /// </summary>
        public void Validate()
        {
            // Casts through int, so an out-of-range value lands on the first or last declared
            // language.
            lang = (Languages)Mathf.Clamp((int)lang, 0, System.Enum.GetValues(typeof(Languages)).Length - 1);
            resolutionIndex = Mathf.Clamp(resolutionIndex, 0, Consts.resolutionSet.Length - 1);
            qualityLevel = Mathf.Clamp(qualityLevel, 0, 2);
            vSyncCount = Mathf.Clamp(vSyncCount, 0, 1);
            targetFpsIndex = Mathf.Clamp(targetFpsIndex, 0, Consts.fpsLimits.Length - 1);
            shakeGain = Mathf.Clamp(shakeGain, 0, 100);
            stickSensitivity = Mathf.Clamp(stickSensitivity, 0, Consts.sensitivityMax);
            leftStickDeadZone = Mathf.Clamp(leftStickDeadZone, 0, Consts.deadZoneMax);
            rightStickDeadZone = Mathf.Clamp(rightStickDeadZone, 0, Consts.deadZoneMax);
            if (volume == null)
            {
                volume = new VolumeSetting();
            }
            volume.bgm = Mathf.Clamp(volume.bgm, 0, 100);
            volume.se = Mathf.Clamp(volume.se, 0, 100);
        }
    }

    [System.Serializable]
    public class VolumeSetting
    {
        public int bgm = 50;
        public int se = 50;
    }
}
