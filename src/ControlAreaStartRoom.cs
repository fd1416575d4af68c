/*
 * Runs the hub room: it places the player at the right entrance on each entry, relights the
 * indicators of the battle room just left, and handles the locked boss door. The controller calls
 * UnLockBossDoor once every battle room is cleared. The door's own lock is released only when
 * Update sees the player pass lockPlayZ; before that, crossing the line plays a lock blink
 * instead.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class ControlAreaStartRoom : StageRoom {
        [SerializeField]
        private PreBossDoor bossDoor;
        [SerializeField]
        private Renderer[] buttonEmissions;
        [SerializeField]
        private Renderer[] toBossEmissions;
        [SerializeField]
        private Renderer[] toEntranceEmissions;
        [SerializeField]
        private GameObject[] rayLights;
        [SerializeField]
        private Material buttonMaterial;
        [SerializeField]
        private Material toBossMaterial;
        [SerializeField]
        private Material toEntranceMaterial;
        [SerializeField]
        private float lockPlayZ = 12f;

        [SerializeField]
        private GameObject lockEmission;

        [SerializeField]
        private GameObject unLockEmission;

        [SerializeField]
        private AudioClip doorLockClip;

        [SerializeField]
        private AudioClip doorUnlockClip;

        private bool isUnlocked;

        private bool isDoorSEPlayed;
        private bool isUnLockPlayed;

        private bool isFirstEntry = true;

        /// <summary>
        /// On first entry the player walks in from entrance 2, and the boss door starts locked.
        /// </summary>
        public override void Init(RoomData roomData, EntranceAsset entranceAsset) {
            base.Init(roomData, entranceAsset);
            Enter();
            EnterDir = 2;
            StartCoroutine(MovePlayerFromEntrance(entranceAsset.entrances[2].transform.position, 2));
            bossDoor.ToggleLock(true);
        }

        /// <summary>
        /// Passing lockPlayZ (12 by default) fires at most one effect per visit. If the unlock
        /// flash already finished, crossing only sets the flag.
        /// </summary>
        private void Update() {
            if (!isDoorSEPlayed && player.transform.position.z > lockPlayZ) {
                isDoorSEPlayed = true;
                if (isUnlocked) {
                    if (isUnLockPlayed) {
                        return;
                    }

                    StartCoroutine(DoorUnLock());
                    SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(doorUnlockClip);
                }
                else {
                    StartCoroutine(BlinkLockEmission());
                    SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(doorLockClip);
                }
            }
        }

        /// <summary>
        /// Runs five off/on cycles of 0.1 s each, about one second, and ends with the emission on.
        /// </summary>
        private IEnumerator BlinkLockEmission() {
            for (int i = 0; i < 5; i++) {
                lockEmission.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                lockEmission.SetActive(true);
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Flashes for half a second and then releases the lock. If the room is deactivated first,
        /// the coroutine stops and isUnLockPlayed stays false, so the next crossing retries.
        /// </summary>
        private IEnumerator DoorUnLock() {
            for (int i = 0; i < 5; i++) {
                unLockEmission.SetActive(false);
                yield return new WaitForSeconds(0.05f);
                unLockEmission.SetActive(true);
                yield return new WaitForSeconds(0.05f);
            }

            isUnLockPlayed = true;
            bossDoor.ToggleLock(false);
        }

        /// <summary>
        /// from is a battle room index from 0 to 3, or -1 after the boss room. Example: from 2
        /// gives EnterDir 1, recolors index 2 and toEntranceEmissions[4], and starts the player at
        /// entrance 4. From -1 gives EnterDir 0 and entrance 0.
        /// </summary>
        public override void EnterFromEntrance(int from) {
            isDoorSEPlayed = false;
            EnterDir = from == -1 ? 0 : from % 2 == 0 ? 1 : 3;
            Enter();
            if (from == -1) {
                StartCoroutine(MovePlayerFromEntrance(entranceAsset.entrances[0].transform.position, 0));
            }
            else {
                buttonEmissions[from].material = buttonMaterial;
                toBossEmissions[from].material = toBossMaterial;
                toEntranceEmissions[from].material = toEntranceMaterial;
                if (from == 2) {
                    toEntranceEmissions[4].material = toEntranceMaterial;
                }

                if (from == 3) {
                    toEntranceEmissions[5].material = toEntranceMaterial;
                }

                StartCoroutine(MovePlayerFromEntrance(entranceAsset.entrances[RoomIndexToEntrance(from)].transform.position,
                                                      from % 2 == 0 ? 1 : 3));
                rayLights[from].SetActive(false);
            }
        }

        /// <summary>
        /// Mirrors the BattleRoomIndex values set in ControlAreaController.Init; any value other
        /// than 0, 1 or 2 maps to 5.
        /// </summary>
        private int RoomIndexToEntrance(int n) {
            if (n == 0) {
                return 1;
            }

            if (n == 1) {
                return 3;
            }

            if (n == 2) {
                return 4;
            }

            return 5;
        }

        /// <summary>
        /// Once the player finishes walking in, entrance 2 is shut, and the close sound plays only
        /// on the first entry.
        /// </summary>
        protected override void OnEndPlayerMove() {
            base.OnEndPlayerMove();
            if (!entranceAsset.entrances[2].IsClosed()) {
                entranceAsset.entrances[2].Close();
                if (isFirstEntry) {
                    SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(entranceAsset.closeClip);
                }

                isFirstEntry = false;
            }
        }

        public void UnLockBossDoor() {
            isUnlocked = true;
            lockEmission.SetActive(false);
            unLockEmission.SetActive(true);
            entranceAsset.entrances[0].OpenSoon();
        }

        protected override void SetMinMaxCorner() {
        }

        public override bool IsHideMinMaxCorner() {
            return false;
        }

        /// <summary>
        /// A deactivation can cut a blink short with the emission off, so this turns the one
        /// matching the lock state back on.
        /// </summary>
        private void OnDisable() {
            if (!isUnlocked) {
                lockEmission.SetActive(true);
            }
            else {
                unLockEmission.SetActive(true);
            }
        }
    }
}
