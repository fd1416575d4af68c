/*
 * Runs the game over sequence. In a VR boss battle it only waits and returns home. Otherwise it
 * moves to the player, bounces the failed banner into place and scatters the owned non-handgun
 * guns and all skills as drop items. After afterDelay it either resets the save and goes home at
 * once, or opens the level-up screen, whose closing leads to the same reset and return home.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class GameOver : MonoBehaviour
    {
        [SerializeField] private AudioClip gameOverClip;
        [SerializeField] private Transform missionFailed;
        [SerializeField] private float delay;
        [SerializeField] private float fromY;
        [SerializeField] private float toY;
        [SerializeField] private float duration;
        [SerializeField] private float afterDelay = 2f;

        [Header("Drops")]
        [SerializeField] private GameOverDropItem dropPrefab;
        [SerializeField] private Transform dropsParent;

        private int dropDir = 1;

        private void Start()
        {
            // Parked far above the scene until it is moved to the player after the delay.
            transform.position = Vector3.up * 1000f;
            SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(gameOverClip);
            StartCoroutine(GameOverCoroutine());
        }

        private IEnumerator GameOverCoroutine()
        {
            if (SingletonMonoBehaviour<GameManager>.Inst.IsVirtualBossBattle())
            {
                // VR battles skip the banner, the drops and the save reset entirely.
                yield return new WaitForSeconds(delay + 0.25f);
                SingletonMonoBehaviour<GameManager>.Inst.ToHome(0.5f, true);
                yield break;
            }

            yield return new WaitForSeconds(delay);

            transform.position = SingletonMonoBehaviour<PlayingManager>.Inst.Player.transform.position;

            // The compound assignment moves the banner up by toY and stores that spot as the
            // target. The next line lifts it further by fromY, so it bounces down from start + toY
            // + fromY to start + toY. With toY 1 and fromY 3, it falls from +4 to +1.
            var toPos = missionFailed.position += missionFailed.up * toY;
            missionFailed.position += missionFailed.up * fromY;
            missionFailed.DOMove(toPos, duration).SetEase(Ease.OutBounce).SetLink(gameObject);

            // Drops run in their own coroutine and are not awaited.
            StartCoroutine(DropItems());

            yield return new WaitForSeconds(afterDelay);

            SingletonMonoBehaviour<ScreenEffect>.Inst.ResetParam();
            SingletonMonoBehaviour<GameManager>.Inst.IsGameOvered = true;

            // Level-up is skipped when experience is maxed, in hard mode, or when no stocked
            // experience is left.
            if (SaveManager.Inst.Game.IsExpMax() || SingletonMonoBehaviour<GameManager>.Inst.IsHard()
                                                 || SaveManager.Inst.Game.StockedExp == 0)
            {
                GameOverReturnToHome();
            }
            else
            {
                // The drops are hidden before the level-up screen opens.
                dropsParent.gameObject.SetActive(false);
                SingletonMonoBehaviour<GUIManager>.Inst.ShowLevelUp(true).DeactivateAction = GameOverReturnToHome;
            }
        }
        private IEnumerator DropItems()
        {
            yield return new WaitForSeconds(0.17f);
            DropGuns();
            DropSkills();
        }

        private void DropGuns()
        {
            foreach (var gun in PlayerStatus.Current.OwnGuns)
            {
                // The handgun never drops.
                if (gun.id != GunIds.Handgun)
                {
                    Instantiate(dropPrefab, transform.position + Vector3.forward,
                        Quaternion.identity, dropsParent).SetDropItem(false, dropDir, GunLoader.ToString(gun.id));
                    // dropDir is shared between guns and skills and flips after every spawn. Two
                    // guns and one skill therefore go +1, -1, then +1.
                    dropDir *= -1;
                }
            }
        }

        private void DropSkills()
        {
            foreach (var skill in PlayerStatus.Current.OwnSkills)
            {
                Instantiate(dropPrefab, transform.position + Vector3.forward,
                    Quaternion.identity, dropsParent).SetDropItem(true, dropDir, SkillLoader.ToString(skill));
                dropDir *= -1;
            }
        }

        /// <summary>
        /// Stage status is reflected into the save before the game data is reset and saved, and
        /// only then does the scene return home.
        /// </summary>
        private void GameOverReturnToHome()
        {
            StageStatus.Current.ReflectSaveData();
            SaveManager.Inst.Game.Reset();
            SaveManager.Inst.Save();
            SingletonMonoBehaviour<GameManager>.Inst.ToHome(0.5f, true);
        }
    }
}
