/*
 * A room on the road to the last boss, with two modes chosen by IsVSShopchan. If
 * StageStatus.Current.isShopChanDead is set or a virtual boss battle is active, Start runs the
 * VSShopchan coroutine, which stages and starts a fight. Otherwise the room goes straight to its
 * normal state without combat. While battling, isBattling narrows the camera bounds. When the beat
 * timeline ends, FinishBattleCoroutine fades out, restores the normal state, moves the player and
 * turns door collisions back on. Entrance 2 is the way back and locks once the player arrives;
 * entrance 0 opens through OpenEntrance.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class LastBossRoad : BossRoom
    {
        [SerializeField, Header("LastBossRoad")]
        private BonusGenerator bonusGenerator;

        [SerializeField]
        private GameObject chief;
        [SerializeField]
        private LastBossDoor door;
        [SerializeField]
        private AudioClip normalBGM;
        [SerializeField]
        private AudioSource ambient;

        [SerializeField, Header("VSShopchan")]
        private SkAnimChara shopchan;
        [SerializeField]
        private GameObject vsShopchanObj1;
        [SerializeField]
        private GameObject vsShopchanObj2;
        [SerializeField]
        private GameObject spotLight;
        [SerializeField]
        private AudioClip appearClip;
        [SerializeField]
        private float startDelay;
        [SerializeField]
        private float battleDelay;
        [SerializeField]
        private float endDelay;
        [SerializeField]
        private TogetogeTrap togetoge;

        private bool isBattling;

        public override Vector3 CameraMinCorner
        {
            get
            {
                // During the fight the camera bounds shrink by 2 units on each side along X. A
                // range of -10..10 becomes -8..8.
                if (isBattling)
                {
                    return base.CameraMinCorner + Vector3.right * 2;
                }
                return base.CameraMinCorner;
            }
        }

        public override Vector3 CameraMaxCorner
        {
            get
            {
                if (isBattling)
                {
                    return base.CameraMaxCorner - Vector3.right * 2;
                }
                return base.CameraMaxCorner;
            }
        }

        protected override void Start()
        {
            base.Start();
            SingletonMonoBehaviour<VolumeManager>.Inst.SetProfile(volumeProfile);

            if (IsVSShopchan())
            {
                StartCoroutine(VSShopchan());
                return;
            }

            // In normal mode the bonus generator, if the skill is held, is placed at the origin.
            SetNormalState(Vector3.zero);
        }

        /// <summary>
        /// Disables attacking, starts the normal BGM and the ambient loop, and places a bonus
        /// generator at chocoPos only when the player has the BonusGenerator skill. It runs at
        /// Start in normal mode, and again after the fight with a different position.
        /// </summary>
        void SetNormalState(Vector3 chocoPos)
        {
            SingletonMonoBehaviour<InputManager>.Inst.ToggleAttack(false);
            SingletonMonoBehaviour<SoundManager>.Inst.PlayBGM(normalBGM, 1, 1);
            ambient.Play();
            //ガトリンボムを回収していればボムを置く
            if (PlayerStatus.Current.HasSkill(SkillIds.BonusGenerator))
            {
                Instantiate(bonusGenerator, chocoPos, Quaternion.identity, transform);
            }
        }

        /// <summary>
        /// base.Enter is not called here. Only VSShopchan calls it, when the fight begins, and
        /// Enemies[0] is read right after that call, so at least one enemy must exist by then.
        /// </summary>
        protected override void Enter()
        {
            entranceAsset.Deactivate();
            for (int i = 0; i < entranceAsset.entrances.Length; i++)
            {
                // When there are more entrances than neighbors, the extra entrances receive null.
                var neibor = i < roomData.neighbors.Length ? roomData.neighbors[i] : null;
                entranceAsset.entrances[i].RefreshEntrance(entrancePoints[i], neibor);
            }
            // Entrance 2 is set up again with this room's own data, which overrides what the loop
            // gave it.
            entranceAsset.entrances[2].RefreshEntrance(entrancePoints[2], roomData);
        }

        protected override void OnEndPlayerMove()
        {
            base.OnEndPlayerMove();
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(entranceAsset.closeClip);
            entranceAsset.entrances[2].Close();
            //プレイヤーの移動が終わったら帰れないようにする
            entranceAsset.entrances[2].IsLocked = true;
            // In fight mode, the forward entrance closes too and player input stays off until
            // VSShopchan turns it back on.
            if (IsVSShopchan())
            {
                entranceAsset.entrances[0].CloseSoon();
                SingletonMonoBehaviour<InputManager>.Inst.DisablePlayerInput();
            }
        }

        IEnumerator VSShopchan()
        {
            chief.SetActive(false);
            isBattling = true;
            // A virtual boss battle skips the intro cutscene: it sets up the fight, waits briefly
            // and then hands control to the player.
            if (SingletonMonoBehaviour<GameManager>.Inst.IsVirtualBossBattle())
            {
                vsShopchanObj2.SetActive(true);
                base.Enter();
                cameraPoint.position = Enemies[0].transform.position;
                yield return new WaitForSeconds(0.5f + battleDelay);

                SingletonMonoBehaviour<InputManager>.Inst.EnablePlayerInput();
                yield break;
            }

            SingletonMonoBehaviour<VolumeManager>.Inst.SetVignette(1);
            // Door collisions stay off for the whole fight. FinishBattleCoroutine turns them back
            // on.
            door.TogglerCol(false);
            vsShopchanObj1.SetActive(true);
            yield return new WaitForSeconds(startDelay);
            SingletonMonoBehaviour<CameraManager>.Inst.EnableSubVCam(cameraPoint);
            yield return new WaitForSeconds(1f);
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(appearClip);
            spotLight.SetActive(true);
            yield return new WaitForSeconds(0.5f);

            shopchan.fukidashi.ShowParallel("M_ShopBattle1", 2);
            yield return new WaitForSeconds(2.5f);

            // The intro objects are swapped for the battle objects and the enemies are entered
            // while the screen is faded out, so the player does not see the change.
            yield return SingletonMonoBehaviour<ScreenEffect>.Inst.FadeOut(0.25f);
            vsShopchanObj1.SetActive(false);
            vsShopchanObj2.SetActive(true);
            SingletonMonoBehaviour<VolumeManager>.Inst.ResetVignette();
            base.Enter();
            cameraPoint.position = Enemies[0].transform.position;

            yield return new WaitForSeconds(0.25f);
            yield return SingletonMonoBehaviour<ScreenEffect>.Inst.FadeReset(0.25f);

            yield return new WaitForSeconds(battleDelay);
            SingletonMonoBehaviour<InputManager>.Inst.EnablePlayerInput();
        }

        protected override void CheatEntrance()
        {
            entranceAsset.entrances[2].RefreshEntrance(entrancePoints[2], roomData);
        }

        public override void Exit(RoomData nextRoom)
        {
            base.Exit(nextRoom);

            SingletonMonoBehaviour<SoundManager>.Inst.FadeOutBGM(2);
            entranceAsset.entrances[2].IsLocked = false;
            SingletonMonoBehaviour<InputManager>.Inst.ToggleAttack(true);
        }

        public override void OnBossDead(Boss b)
        {
            // The togetoge trap is lowered before the base boss-death handling runs.
            togetoge.ToDown();
            base.OnBossDead(b);
        }

        public override void OnBeatTimelineEnd()
        {
            base.OnBeatTimelineEnd();
            StartCoroutine(FinishBattleCoroutine());
        }

        public override void OpenEntrance()
        {
            entranceAsset.entrances[0].OpenSoon();
        }

        IEnumerator FinishBattleCoroutine()
        {
            SingletonMonoBehaviour<InputManager>.Inst.DisablePlayerInput();
            yield return new WaitForSeconds(endDelay);

            yield return SingletonMonoBehaviour<ScreenEffect>.Inst.FadeOut(0.5f);
            // After the fight, the bonus generator goes to (0, 0, 8) and the player is put one
            // unit inside the room's minimum z edge, at x 0.
            SetNormalState(new Vector3(0, 0, 8));
            player.Move(new Vector3(0, 0, minCorner.z + 1));
            vsShopchanObj2.SetActive(false);
            chief.SetActive(true);
            door.TogglerCol(true);

            isBattling = false;
            // isBattling is cleared before the camera reset, so the wider bounds apply again.
            SingletonMonoBehaviour<CameraManager>.Inst.ResetCameraDistance();

            yield return new WaitForSeconds(0.2f);
            SingletonMonoBehaviour<InputManager>.Inst.EnablePlayerInput();
            yield return SingletonMonoBehaviour<ScreenEffect>.Inst.FadeReset(0.5f);
        }

        protected override void RecordWin()
        {
            SaveManager.Inst.Game.bossPlayData.AddBossBeatFlag();
        }

        /// <summary>
        /// The empty override means this room spawns no reward.
        /// </summary>
        protected override void SpawnReward()
        {
        }

        private bool IsVSShopchan()
        {
            // Either condition is enough to enter fight mode.
            return StageStatus.Current.isShopChanDead || SingletonMonoBehaviour<GameManager>.Inst.IsVirtualBossBattle();
        }
    }
}
