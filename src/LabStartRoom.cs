/*
 * On the first entry to the room's center, plays a drop-in start. The player's skeleton is lifted
 * out of view, then dropped back with a sound. Input stays disabled until the dropAndStart flag is
 * cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
    public class LabStartRoom : StageRoom
    {
        [SerializeField] AudioClip startClip;
        [SerializeField] float startDelay = 0.1f;
        public override void EnterCenter()
        {
            // This is read before the base call, so the drop only plays when the room had not yet
            // been entered.
            if (!roomData.isEntered)
            {
                StartCoroutine(DropAndStart());
            }
            base.EnterCenter();
        }

        IEnumerator DropAndStart()
        {
            InputManager.Inst.DisablePlayerInput();
            player.skAnim.transform.localPosition = new Vector3(0f, 100, 0f);
            player.Character.animParam.dropAndStartReady = true;

            yield return null;
            yield return new WaitForSeconds(startDelay);

            player.skAnim.transform.localPosition = new Vector3(0f, 0f, 0f);
            player.Character.animParam.dropAndStart = true;
            SoundManager.Inst.PlayOneShot(startClip);
            yield return new WaitUntil(() => !player.Character.animParam.dropAndStart);

            InputManager.Inst.EnablePlayerInput();
        }
    }
}
