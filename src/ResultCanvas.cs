/*
 * Builds the end-of-run result screen in Awake from the current stage and player status: the
 * difficulty and challenge label, play time, grids of guns, gears and chocos, and damage and money
 * totals. It then unlocks clear achievements and saves. Each grid pads itself with empty cells,
 * either up to a fixed minimum or to a full row, and shrinks its cells when there are too many to
 * fit. Update and BlinkNextButton drive a two-step exit: the first OK press fades in the next
 * prompt, and a later press or click calls ToStaffRoll, which fades the screen out and hands
 * control back to the parent StaffRollScene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using System.Globalization;

namespace Alvimex
{
    public class ResultCanvas : MonoBehaviour
    {
        [SerializeField, Header("Result")] LocalizeTextMeshPro modeText;
        [SerializeField] LocalizeTextMeshPro timeText;
        [SerializeField] CanvasGroup resultGroup;
        [SerializeField] CanvasGroup keyControllerGroup;
        [SerializeField] KeyControllerInfo keyControllerInfo;
        [SerializeField] AudioClip nextClip;
        [SerializeField] GameObject nextButtonHover;
        [SerializeField] float blinkSpeed;
        [SerializeField] float blinkAlpha;
        [SerializeField] GameObject shopchanIcon;

        [SerializeField, Header("Gun")] ResultGun gunPrefab;
        [SerializeField] Transform gunParent;
        [SerializeField] GridLayoutGroup gunLayoutGroup;
        [SerializeField, Header("Gear")] ResultGear gearPrefab;
        [SerializeField] Transform gearParent;
        [SerializeField] GridLayoutGroup gearLayoutGroup;
        [SerializeField, Header("Choco")] ResultChoco chocoPrefab;
        [SerializeField] Transform chocoParent;
        [SerializeField] HorizontalLayoutGroup chocoLayoutGroup;

        [SerializeField, Header("Infos")] LocalizeTextMeshPro gunDamageText;
        [SerializeField] LocalizeTextMeshPro knifeDamageText;
        [SerializeField] LocalizeTextMeshPro gearDamageText;
        [SerializeField] LocalizeTextMeshPro moneyText;

        [SerializeField, Header("Debug")] Difficulty debugDifficulty;
        [SerializeField] float debugPlayTime;
        [SerializeField] int debugGunCount;
        [SerializeField] int debugGearCount;
        [SerializeField] int debugChocoCount;
        [SerializeField] int debugGunDamage;
        [SerializeField] int debugKnifeDamage;
        [SerializeField] int debugGearDamage;
        [SerializeField] int debugMoney;

        /// <summary>
        /// Set once ToStaffRoll runs; it blocks repeat calls and pins the prompt at full alpha.
        /// </summary>
        bool isNextPressed;
        /// <summary>
        /// True after the first OK press has started the prompt fade-in.
        /// </summary>
        bool isShowNext;
        /// <summary>
        /// Blinking starts only after a click while the prompt is shown.
        /// </summary>
        bool blinkEnabled;
        
        /// <summary>
        /// Keeps the enum's default value when there is no current stage.
        /// </summary>
        Difficulty difficulty;

        void Awake()
        {
            SingletonMonoBehaviour<InputManager>.Inst.ActivateMenu(resultGroup);

            keyControllerGroup.alpha = 0f;
            // Mouse clicks on the prompt reach ToStaffRoll through this callback; controller input
            // goes through Update instead.
            keyControllerInfo.OnClick = ToStaffRoll;

            var playTime = 0d;
            // Without a current stage the time stays zero, the difficulty keeps its default, and
            // nothing below is unlocked or saved.
            var isShopchanDead = StageStatus.Current != null && StageStatus.Current.isShopChanDead;
            if (StageStatus.Current != null)
            {
                playTime = StageStatus.Current.PlayTime;
                difficulty = SaveManager.Inst.Game.difficulty;
            }

            var modeTextId = LangManager.Inst.GetWord(difficulty.ToString());
            if (Challenge.IsChallengeOn())
            {
                var slash = "/";
                // Japanese uses a spaced slash between the difficulty word and the localized
                // challenge word plus number; other languages get a bare slash.
                if (SaveManager.Inst.Global.lang == Languages.Ja)
                    slash = " / ";

                modeTextId += slash + LangManager.Inst.GetWord("Challenge") + " " + Challenge.GetCurrentChallengeNo().ToString();
            }

            modeText.SetId(modeTextId);
            // PlayTime is in seconds and is converted to whole milliseconds before formatting,
            // e.g. 83.5 becomes 83500.
            timeText.text = "<size=28>" + LangManager.Inst.GetWord("ResultTime") + "</size> " + Utils.ToTimeString((int)(playTime * 1000));

            MakeGuns();
            MakeGears();
            MakeChocos();

            gunDamageText.text = GetCammaText(PlayerStatus.Current.totalGunDamage);
            knifeDamageText.text = GetCammaText(PlayerStatus.Current.totalKnifeDamage);
            gearDamageText.text = GetCammaText(PlayerStatus.Current.totalGearDamage);
            moneyText.text = PlayerStatus.Current.totalGetMoney.ToString();

            shopchanIcon.SetActive(isShopchanDead);

            if (StageStatus.Current != null)
            {
                // The checks are cumulative: a run at Hard or above passes all three and unlocks
                // all three clear achievements.
                if (difficulty >= Difficulty.Easy)
                    AchievementManager.Inst.UnlockAchievement(Achievements.ClearEasy);
                if (difficulty >= Difficulty.Normal)
                    AchievementManager.Inst.UnlockAchievement(Achievements.ClearNormal);
                if (difficulty >= Difficulty.Hard)
                    AchievementManager.Inst.UnlockAchievement(Achievements.ClearHard);

                // Stage results are written into the save data before the in-progress game is
                // reset and the save is persisted.
                Challenge.OnClearGame();
                StageStatus.Current.ReflectSaveData();
                SaveManager.Inst.Game.Reset();
                SaveManager.Inst.Save();
            }
        }

        /// <summary>
        /// Formats with comma thousands separators regardless of language, e.g. 1234567 becomes
        /// 1,234,567.
        /// </summary>
        string GetCammaText(int n)
        {
            return n.ToString("N0", CultureInfo.InvariantCulture);
        }

        void MakeGuns()
        {
            var ownedGuns = PlayerStatus.Current.GetGunHistory();
            // More than 18 guns switch the grid to narrower cells with shorter rows.
            var isOverFlow = ownedGuns.Count > 18;
            for (var i = 0; i < ownedGuns.Count; i++)
            {
                var item = Instantiate(gunPrefab, gunParent);
                // Guns that are in the history but no longer owned show zero ammo.
                var ammo = PlayerStatus.Current.HasGun(ownedGuns[i]) ? PlayerStatus.Current.GetOwnedGun(ownedGuns[i]).ammo : 0;
                item.Set(ownedGuns[i], ammo, IsGunUpgraded(ownedGuns[i]), isOverFlow);
            }

            var emptyCount = 0;
            // Up to 18 guns, the grid is padded to 18 cells; beyond that, only the last row of
            // four is filled out. With 22 guns, 22 % 4 = 2, so 2 empty cells make 24.
            if (ownedGuns.Count <= 18)
            {
                emptyCount = 18 - ownedGuns.Count;
            }
            else
            {
                if (ownedGuns.Count % 4 == 0)
                    emptyCount = 0;
                else
                    emptyCount = 4 - ownedGuns.Count % 4;
            }
            for (var i = 0; i < emptyCount; i++)
            {
                Instantiate(gunPrefab, gunParent).Set(GunIds.None, 0, false, isOverFlow);
            }

            if (isOverFlow)
            {
                // Rows share 540 height units: 22 guns need ceil(22/4) = 6 rows, so each cell is
                // 180 by 90.
                gunLayoutGroup.cellSize = new Vector2(180, 540f / Mathf.CeilToInt(ownedGuns.Count / 4f));
            }
            else
            {
                gunLayoutGroup.cellSize = new Vector2(240, 90);
            }
        }

        bool IsGunUpgraded(GunIds id)
        {
            // A null upgrade list counts as no upgrades.
            if (PlayerStatus.Current.UpgradeGuns == null) return false;
            return PlayerStatus.Current.UpgradeGuns.Contains(id);
        }

        void MakeGears()
        {
            var skillIds = PlayerStatus.Current.OwnSkills;
            for (var i = 0; i < skillIds.Count; i++)
            {
                var item = Instantiate(gearPrefab, gearParent);
                item.Set(skillIds[i]);
            }

            var emptyCount = 0;
            // There are three layouts by count: 24 or more uses rows of four, 19 to 23 uses rows
            // of three, and 18 or fewer uses fixed 90 by 90 cells padded to 18. For 25 gears,
            // ceil(25/4) = 7 rows of 540/7 ≈ 77 height, and 3 empty cells complete the last row.
            if (skillIds.Count >= 24)
            {
                var row = Mathf.CeilToInt(skillIds.Count / 4f);
                gearLayoutGroup.cellSize = new Vector2(67.5f, 540f / row);
                emptyCount = skillIds.Count % 4 == 0 ? 0 : 4 - skillIds.Count % 4;
            }
            else if (skillIds.Count > 18)
            {
                var row = Mathf.CeilToInt(skillIds.Count / 3f);
                gearLayoutGroup.cellSize = new Vector2(90, 540f / row);
                emptyCount = skillIds.Count % 3 == 0 ? 0 : 3 - skillIds.Count % 3;
            }
            else
            {
                gearLayoutGroup.cellSize = new Vector2(90, 90);
                emptyCount = 18 - skillIds.Count;
            }
            for (var i = 0; i < emptyCount; i++)
            {
                var item = Instantiate(gearPrefab, gearParent);
                item.Set(SkillIds.None);
            }
        }

        void MakeChocos()
        {
            // A null HP list shows no chocos at all, not even empty slots.
            if (PlayerStatus.Current.GetHps == null) return;

            var chocoNum = PlayerStatus.Current.GetHps.Count;
            for (var i = 0; i < chocoNum; i++)
            {
                var item = Instantiate(chocoPrefab, chocoParent);
                // Above 12 chocos, every choco drops its frame because they will overlap.
                item.Set(PlayerStatus.Current.GetHps[i], chocoNum > 12, false);
            }

            // Fewer than 12 are padded to 12 with frame-only placeholders; exactly 12 needs
            // neither padding nor overlap.
            if (chocoNum < 12)
            {
                for (var i = 0; i < 12 - chocoNum; i++)
                {
                    var item = Instantiate(chocoPrefab, chocoParent);
                    item.Set(0, false, true);
                }
            }

            if (chocoNum > 12)
            {
                // Negative spacing packs n chocos, 80 units each, into the group's width: 16
                // chocos in a 960-wide group give (1280 - 960) / 15 ≈ 21.3, so each overlaps the
                // previous one by that much.
                var spacing = (80 * chocoNum - chocoLayoutGroup.GetComponent<RectTransform>().GetWidth()) / (chocoNum - 1);
                chocoLayoutGroup.spacing = -spacing;
                // The group's own background image appears only in the overlap layout.
                chocoLayoutGroup.GetComponent<Image>().enabled = true;
            }
        }

        void Update()
        {
            BlinkNextButton();

            // 押したら次の画面切り替えボタンを表示する
            if (SingletonMonoBehaviour<InputManager>.Inst.IsOK())
            {
                if (!isShowNext)
                {
                    isShowNext = true;
                    // The first press only reveals the prompt, and the return keeps that same
                    // press from also advancing. SetLink kills the tween if this object is
                    // destroyed.
                    keyControllerGroup.DOFade(1, 0.5f).SetLink(gameObject);
                    return;
                }
                else if (keyControllerGroup.alpha >= 0.9f)
                {
                    if (SingletonMonoBehaviour<InputManager>.Inst.UsingController)
                    {
                        ToStaffRoll();
                    }
                }
            }
        }

        void BlinkNextButton()
        {
            if (isShowNext && SingletonMonoBehaviour<InputManager>.Inst.Click.WasPressedThisFrame())
            {
                blinkEnabled = true;
            }

            if (isNextPressed)
            {
                keyControllerGroup.alpha = 1;
                return;
            }

            if (!blinkEnabled) return;

            // PingPong swings between 0 and 1 - blinkAlpha, so alpha cycles between blinkAlpha and
            // 1; with blinkAlpha 0.3 it runs from 0.3 to 1 and back.
            var alpha = Mathf.PingPong(Time.time * blinkSpeed, 1f - blinkAlpha) + blinkAlpha;
            keyControllerGroup.alpha = alpha;
        }

        void ToStaffRoll()
        {
            if (isNextPressed) return; // 複数回呼ばれた時の防止
            // The icon is hidden and input is disabled at once, while the fade to zero takes one
            // second before the parent scene is told the result has finished.
            shopchanIcon.SetActive(false);
            isNextPressed = true;
            SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(nextClip);
            resultGroup.interactable = false; // インタラクションをOFFに 連続押しを防ぐ
            resultGroup.DOFade(0, 1).SetLink(gameObject).OnComplete(() =>
            {
                GetComponentInParent<StaffRollScene>().OnFinishResult();
            });
            Destroy(nextButtonHover);
        }

        /// <summary>
        /// Fills a fresh PlayerStatus with random guns, gears and chocos, and with the totals from
        /// the serialized debug fields.
        /// </summary>
        void MakeDebugData()
        {
            var stat = new PlayerStatus();
            SaveManager.Inst.Game.playerStatus = stat;

            // Gun
            var gunIds = new List<GunIds>();
            foreach (GunIds id in Enum.GetValues(typeof(GunIds)))
            {
                if (id == GunIds.None) continue;
                gunIds.Add(id);
            }
            var ownedGuns = stat.GetGunHistory();
            for (var i = 0; i < debugGunCount; i++)
            {
                var id = gunIds.PopRandom();
                ownedGuns.Add(id);
                if (Utils.Lottery(50))
                {
                    stat.OwnGuns.Add(new OwnedGun(id, 1));

                    if (Utils.Lottery(10))
                    {
                        PlayerStatus.Current.ChangeGun(id, 0);
                        PlayerStatus.Current.UpgradeGun(1, 1, 1);
                    }
                }
            }

            // Gear
            var ownedSkills = stat.OwnSkills;
            var skillIds = new List<SkillIds>();
            foreach (SkillIds id in Enum.GetValues(typeof(SkillIds)))
            {
                if (id == SkillIds.None) continue;
                skillIds.Add(id);
            }
            for (var i = 0; i < debugGearCount; i++)
            {
                ownedSkills.Add(skillIds.PopRandom());
            }

            // Choco
            var hps = stat.GetHps;
            for (var i = 0; i < debugChocoCount; i++)
            {
                // Integer Random.Range excludes its upper bound, so values run from -3 to 5;
                // negative values show as bonus chocos.
                var hp = UnityEngine.Random.Range(-3, 6);
                hps.Add(hp);
            }

            // Damage
            PlayerStatus.Current.totalGearDamage = debugGearDamage;
            PlayerStatus.Current.totalGunDamage = debugGunDamage;
            PlayerStatus.Current.totalKnifeDamage = debugKnifeDamage;
            PlayerStatus.Current.totalGetMoney = debugMoney;
        }
    }
}
