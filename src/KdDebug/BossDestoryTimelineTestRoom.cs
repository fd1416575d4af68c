/*
 * A boss room whose fight can be replayed by pressing F. ResetAll restarts the BGM, despawns
 * pooled objects, and destroys the enemies, treasure, blown objects and drop items. It then
 * returns the camera, time scale, input, sound effects, screen colour and beat timeline to their
 * idle state. Finally it calls player.Win(false) and SpawnBoss, whose override flags the new boss
 * to skip init and applies ApplyHp(-999).
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Playables;

namespace Alvimex.KdDebug
{
    public class BossDestoryTimelineTestRoom : BossRoom
    {
        GameObject treasure;
        protected override void Start()
        {
            base.Start();
            // Takes the first PlayableDirector found in the scene as the beat timeline that
            // ResetAll stops.
            beatTimeline = FindObjectOfType<PlayableDirector>();
        }
        private void Update()
        {
            if (Keyboard.current.fKey.wasPressedThisFrame)
            {
                ResetAll();
            }
        }
        private void ResetAll()
        {
            SingletonMonoBehaviour<SoundManager>.Inst.PlayBGM(bgm, 1, 1);
            Pool.DespawnAll();
            foreach (var item in Enemies)
            {
                Destroy(item.gameObject);
            }
            // Emptied so that index 0, read in SpawnBoss, refers to the boss spawned after the
            // reset rather than a destroyed enemy.
            Enemies.Clear();
            if (treasure != null)
            {
                Destroy(treasure);
            }
            treasure = null;
            foreach (var item in FindObjectsOfType<BlownObject>())
            {
                
                    Destroy(item.gameObject);
            }
            foreach (var item in FindObjectsOfType<DropItem>())
            {
                Destroy(item.gameObject);
            }

            //カメラ
            SingletonMonoBehaviour<CameraManager>.Inst.DisableSubVCam();
            SingletonMonoBehaviour<CameraManager>.Inst.ToggleIgnoreTimeScale(false);
            SingletonMonoBehaviour<CameraManager>.Inst.ResetDefaultBlendTime();
            SingletonMonoBehaviour<TimeManager>.Inst.ResetTimeScale();
            SingletonMonoBehaviour<InputManager>.Inst.EnablePlayerInput();
            SingletonMonoBehaviour<SoundManager>.Inst.StopSE();
            SingletonMonoBehaviour<ScreenEffect>.Inst.SetColor(Color.clear);
            beatTimeline.Stop();

            player.Win(false);
            SpawnBoss();
        }
        protected override void SpawnBoss()
        {
            base.SpawnBoss();
            ((Boss)Enemies[0]).debugSkipInit = true;
            Enemies[0].ApplyHp(-999);
        }



    }
}
