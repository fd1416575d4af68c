/*
 * Boss room for bosses already placed in the scene. Start adopts every active Boss as an enemy,
 * sets camera distance 28 and picks a volume profile, and SpawnBoss does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;

namespace Alvimex.KdDebug
{
    public class BossTestRoom : BossRoom
    {
        public VolumeProfile[] volumes;

        protected override void Start()
        {
            base.Start();



            //boss用
            Enemies = new List<Enemy>(FindObjectsOfType<Boss>(false));
            bossCount = Enemies.Count;


            SingletonMonoBehaviour<CameraManager>.Inst.SetCameraDistance(28);

            if (transform.childCount == 1) return;

            // The first active child's index i selects volumes[i]; a lone child keeps the current
            // profile.
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeSelf)
                {
                    SingletonMonoBehaviour<VolumeManager>.Inst.SetProfile(volumes[i]);
                    break;
                }
            }
        }


        protected override void SpawnBoss()
        {
            //ここでのスポーンはいらない    
        }

    }
}
