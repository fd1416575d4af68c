/*
 * Runs the midpoint room between stages. Awake registers the room with PlayingManager, stops
 * play-time counting, sets up each entrance and door, and instantiates the elevator asset for the
 * current stage progress. Start plays the BGM, places the player and runs Elevate, which scrolls
 * the background to the origin with a looping sound, shakes the camera, and then opens doors and
 * lights signs for bosses not yet beaten. Stepping into an entrance calls ToNextStage, which sets
 * the stage number from that direction and reloads into a dungeon.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

namespace Alvimex
{
    public class MidPointRoom : RoomBase
    {
        [SerializeField]
        private Transform scrollBackgrounds;
        [SerializeField]
        private Transform offsetRotation;
        [SerializeField]
        private MidPointBossSign[] bossSigns;
        [SerializeField]
        private MidPointEntrance[] entrances;
        [SerializeField]
        private EntranceDoor[] doors;
        [SerializeField]
        private float elavatorDuration;
        [SerializeField]
        private float elevatorAudioSourceFadeoutDuration;
        [SerializeField]
        private float doorOpenDelay;
        [SerializeField]
        private AudioClip bgm;
        [SerializeField]
        private AudioClip elevatorEndClip;
        [SerializeField]
        private AudioClip doorOpenClip;

        [SerializeField]
        private AudioSource elevatorLoopSource;

        [SerializeField, Header("BonusChoco")]
        private BonusGenerator bonusGenerator;
        [SerializeField]
        private Transform bonusChocoPoint;
        [SerializeField]
        private Transform bonusChocoPlayerPoint;

        public void ResetEvelevator()
        {
            // Puts the background back at the start position that Elevate tweens from up to zero.
            scrollBackgrounds.position = new Vector3(0, -25.4f, -9.5f);
        }

        protected override void Awake()
        {
            base.Awake();

            SingletonMonoBehaviour<PlayingManager>.Inst.Room = this;
            SingletonMonoBehaviour<PlayingManager>.Inst.IsCountPlayTime = false;
            player.skAnim.GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.Off;
            SetEntrance();
            // The asset name carries the stage progress; progress 2 loads "Elevator2".
            Instantiate(AssetManager.Get<GameObject>("Elevator" + StageStatus.Current.stageProgress), offsetRotation);
        }

        void Start()
        {
            SingletonMonoBehaviour<SoundManager>.Inst.PlayBGM(bgm, 1, 1);
            SingletonMonoBehaviour<VolumeManager>.Inst.SetProfile(volumeProfile);
            InitPlayer();
            StartCoroutine(Elevate());

            //ボムを回収していればボムを置く
            if (PlayerStatus.Current.HasSkill(SkillIds.BonusGenerator))
            {
                Instantiate(bonusGenerator, bonusChocoPoint.position, Quaternion.identity, transform);
                // This runs after InitPlayer moved the player to the origin, so the bonus position
                // replaces it.
                player.Move(bonusChocoPlayerPoint.position);
            }
        }

        /// <summary>
        /// プレイヤーの初期化
        /// </summary>
        private void InitPlayer()
        {
            SingletonMonoBehaviour<InputManager>.Inst.ToggleAttack(false);
            player.Move(Vector3.zero);
            player.CharacterEffect.ToggleSilhouette(false);
        }

        private void SetEntrance()
        {
            for (int i = 0; i < entrances.Length; i++)
            {
                // Each entrance, door and boss sign is paired by index. The doors array must be at
                // least as long as entrances, and the bossSigns array at least as long as doors.
                entrances[i].Init(i, ToNextStage);
                doors[i].Init(i);
                doors[i].CloseSoon();
                // beatBosses is offset by one: entrance i maps to boss i + 1. A beaten boss's
                // entrance is turned off, but its door stays closed.
                if (StageStatus.Current.beatBosses[i + 1])
                {
                    entrances[i].gameObject.SetActive(false);
                }
            }
        }

        private IEnumerator Elevate()
        {
            elevatorLoopSource.Play();
            scrollBackgrounds.DOMove(Vector3.zero, elavatorDuration).SetEase(Ease.OutSine).SetLink(gameObject);
            // The loop sound starts fading so that it ends exactly when the scroll tween ends.
            yield return new WaitForSeconds(elavatorDuration - elevatorAudioSourceFadeoutDuration);
            elevatorLoopSource.FadeOut(elevatorAudioSourceFadeoutDuration);
            yield return new WaitForSeconds(elevatorAudioSourceFadeoutDuration);
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(elevatorEndClip);
            SingletonMonoBehaviour<CameraManager>.Inst.Shake(ShakeType.High);

            yield return new WaitForSeconds(doorOpenDelay);
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(doorOpenClip);
            EndElevate();
        }

        private void EndElevate()
        {

            // Snaps the background to its final position, whether or not the tween has finished.
            scrollBackgrounds.position = Vector3.zero;
            for (int i = 0; i < doors.Length; i++)
            {
                bool isNotBeat = !StageStatus.Current.beatBosses[i + 1];
                if (isNotBeat)
                {
                    // Only doors of unbeaten bosses open. The sign shows the opened sprite for
                    // them and the closed sprite for the others.
                    doors[i].Open();
                }
                bossSigns[i].Show(isNotBeat);
            }
        }

        private void ToNextStage(int dir)
        {
            SingletonMonoBehaviour<InputManager>.Inst.DisablePlayerInput();
            SingletonMonoBehaviour<SoundManager>.Inst.FadeOutBGM(0.5f);
            // Directions map to stage numbers from 1: direction 0 gives stage 1, and direction 3
            // gives stage 4.
            SingletonMonoBehaviour<GameManager>.Inst.StageNo = dir + 1;
            SingletonMonoBehaviour<GameManager>.Inst.StageType = StageTypes.Dungeon;
            // ステージのスタート位置は下しかないので方向は不要
            SingletonMonoBehaviour<TransitionManager>.Inst.Reload(0.5f);
        }
    }
}
