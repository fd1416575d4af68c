/*
 * Shows the rank list and score gauge of a level-up menu, then moves any stocked score into the
 * saved score with an animated count-up. When levelUpPanel finishes its animation, OnEndAnimation
 * hands SaveManager's StockedExp to CalculateExp, which locks input and starts ExpAnim. ExpAnim
 * adds score in whole steps capped at the next cumulative threshold. Each crossing that
 * CheckExceed finds plays LevelUp, which flashes the gauge, scrolls to the row and animates it.
 * Start and Update use uiHeroine, which is assigned here only in Activate, and Activate sets
 * disableCancel so the menu cannot close until the stock has been handled.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex {
    public class LevelUpCanvas : SelectableMenu {
        [SerializeField]
        private LevelUpInfo infoPrefab = default;
        [SerializeField]
        private TextMeshProUGUI expText = default;
        [SerializeField]
        private TextMeshProUGUI addExpText = default;
        [SerializeField]
        private AudioClip exceedClip = default;
        [SerializeField]
        private AudioClip levelUpClip = default;
        [SerializeField]
        private AudioClip showAtGameOverClip = default;
        [SerializeField]
        private AudioClip showClip = default;
        [SerializeField]
        private RectTransform gauge = default;
        [SerializeField]
        private Mask mask = default;
        [SerializeField]
        private KdScrollRect scrollRect = default;
        [SerializeField]
        private LevelUpPanel levelUpPanel = default;

        [Header("Animiation")]
        [SerializeField]
        private float calcDuration = 3f;
        [SerializeField]
        private float scrollSpeed = default;
        [SerializeField]
        private float gaugeFlashDuration = 0.25f;
        [SerializeField]
        private float gaugeFlashPower = 5;
        [SerializeField]
        private AudioSource chargingSoure = default;
        [SerializeField]
        private float minExpPerSec = default;

        private Image gaugeImage;
        
        /// <summary>
        /// Rows are indexed like Consts.levelExps, so row i shows rank i+1. The index returned by
        /// CheckExceed picks the row that LevelUp animates.
        /// </summary>
        private LevelUpInfo[] levelUpInfos;

        /// <summary>
        /// Horizontal navigation value from the previous frame, used to detect the frame input
        /// starts.
        /// </summary>
        private float lr;

        /// <summary>
        /// True once stocked score has been counted up; it picks the sound played when the menu is
        /// closed.
        /// </summary>
        private bool isExpExisted = false;
        /// <summary>
        /// Set by SetDead; Activate uses it to choose the show sound and the heroine's dead pose.
        /// </summary>
        private bool isGameOvered = false;

        protected UIHeroine uiHeroine;

        protected override void Awake() {
            base.Awake();
            // Stocked score is processed only after the panel's own animation ends, through this
            // callback.
            levelUpPanel.OnEndAnimation = OnEndAnimation;
        }

        protected override void MakeContent() {
            base.MakeContent();

            levelUpInfos = new LevelUpInfo[Consts.levelExps.Length];
            int lv = SaveManager.Inst.Game.GetLevel();
            // A row is open when the saved level is above its index; for example, level 2 opens
            // rows 0 and 1 (ranks 1 and 2).
            for (int i = 0; i < Consts.levelExps.Length; i++) {
                LevelUpInfo info = Instantiate(infoPrefab, menuContent);
                info.Set(i + 1, lv > i);
                // LevelUpInfo.Animate toggles this mask every frame.
                info.Mask = mask;
                levelUpInfos[i] = info;
            }

            gaugeImage = gauge.GetComponent<Image>();
            // The material is copied so that SetFloat on the emission power changes only this
            // gauge and not the shared material.
            gaugeImage.material = new Material(gaugeImage.material);

            RefreshExp();
        }

        void Start() {
            // This relies on Activate having assigned uiHeroine before Start runs.
            uiHeroine.SetIdle();
        }

        protected override void Update() {
            base.Update();
            // disableCancel stays true from Activate until the stock has been counted, so neither
            // closing nor the heroine's run react during that time.
            if (disableCancel) return;

            // キャンセルキーが押されたらCanvasを閉じる
            if (SingletonMonoBehaviour<InputManager>.Inst.Select.WasPressedThisFrameAndEnabled()) {
                OnCancel();
                // A close after a count-up plays Submit2 instead of the Cancel sound.
                if (isExpExisted) {
                    UISE.Submit2();
                } else {
                    UISE.Cancel();
                }
            }

            var d = SingletonMonoBehaviour<InputManager>.Inst.Navigate.ReadValue<Vector2>();
            // SetRun fires only on the frame horizontal input goes from zero to non-zero. Holding
            // the direction does not call it again.
            if (lr == 0 && d.x != 0) {
                uiHeroine.SetRun();
            }

            lr = d.x;
        }

        // 閉じるボタンを押したときの動作
        public void OnClickCloseButton() {
            // Same guard as Update: the button does nothing while the intro or the count-up is
            // running.
            if (disableCancel) return;
            OnCancel();
        }

        //　次のレベルのランクのインデックス
        // なければ-1
        private int GetCurrentLevelIndex() {
            int currentExp = SaveManager.Inst.Game.Exp;

            for (int i = 0; i < Consts.levelExps.Length; i++) {
                if (Consts.levelExps[i] > currentExp) {
                    return i;
                }
            }

            return -1;
        }

        // ゲームオーバー表示のためのフラグを立てる（ゲームオーバー後に表示したい場合に使う）
        public void SetDead() {
            isGameOvered = true;
        }

        protected void OnEndAnimation() {
            isExpExisted = false;
            // 溜まっているスコアがあれば計算を開始する
            if (SaveManager.Inst.Game.StockedExp > 0) {
                CalculateExp(SaveManager.Inst.Game.StockedExp);
                // Set after CalculateExp has started; ExpAnim adds the amount to Exp itself, so
                // the stock is cleared at once and cannot be added twice.
                isExpExisted = true;
                SaveManager.Inst.Game.StockedExp = 0;
            } else {
                // With no stock, input reopens here; otherwise the end of ExpAnim reopens it.
                disableCancel = false;
            }
        }

        /// <summary>
        /// 獲得経験値分の計算
        /// </summary>
        /// <param name="exp"></param>
        private void CalculateExp(int exp) {
                // Clicks, scrolling and cancel are blocked for the count-up, and the end of
                // ExpAnim restores all three.
                GetComponent<GraphicRaycaster>().enabled = false;
                scrollRect.IsScrollLock = true;
                disableCancel = true;
                StartCoroutine(ExpAnim(exp));
        }

        /// <summary>
        /// Shows progress inside the current level: the levelExps entries below lv are summed and
        /// subtracted from the total. With levelExps {100, 200, 300}, lv 1 and Exp 250, the
        /// remainder is 250 - 100 = 150, so the gauge reads 150/200 at scale 0.75.
        /// </summary>
        private void RefreshExp(bool isJustEnabled=false) {
            // At max the gauge is full and the added amount is hidden; levelExps[lv] is not read.
            if (SaveManager.Inst.Game.IsExpMax()) {
                expText.text = "Score  <color=#F9EA5E>MAX</color>";
                gauge.localScale=Vector3.one;
                addExpText.gameObject.SetActive(false);
                return;
            }

            int lv = SaveManager.Inst.Game.GetLevel();
            int nextExp = Consts.levelExps[lv];
            int remainderExp = 0;
            for (int i = 0; i < Consts.levelExps.Length&&i<lv; i++) {
                remainderExp += Consts.levelExps[i];
            }
            remainderExp = SaveManager.Inst.Game.Exp - remainderExp;
            
            // 経験値ゲージが先にいかないように
            if (remainderExp == 0 && lv > 0 && isJustEnabled) {
                nextExp = remainderExp = Consts.levelExps[lv - 1];
            }

            expText.SetText("Score <color=#F9EA5E>{0}</color>/{1}", remainderExp, nextExp);

            float rate = (float) remainderExp / nextExp;
            gauge.localScale = new Vector3(rate, 1, 1);
            // Emission rises from 1 at an empty gauge to 2 at a full one.
            gaugeImage.material.SetFloat(Consts.emissionPowerId,Mathf.Lerp(1,2,rate));
        }

        private void RefreshAddExp(int add) {
            // Zero clears the label instead of showing "+0".
            if (add == 0) {
                addExpText.text = "";
                return;
            }

            addExpText.SetText("+{0}", add);
        }

        /// <summary>
        /// Counts gainExp into the saved score using realtime waits and unscaled delta time, so it
        /// keeps running while the time scale is zero.
        /// </summary>
        IEnumerator ExpAnim(int gainExp) {
            yield return new WaitForSecondsRealtime(0.2f);

            RefreshAddExp(gainExp);

            addExpText.transform.localScale = Vector3.one * 2f;
            addExpText.transform.DOScale(Vector3.one, 0.5f).SetUpdate(true);
            addExpText.DOColor(Color.white, 0.5f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(1f);
            // The count takes about calcDuration, and minExpPerSec sets a floor for small gains;
            // for example, 300 over 3 seconds gives 100 per second.
            float addExpPerSec = Mathf.Max(gainExp / calcDuration, minExpPerSec);
            int tmpExp = SaveManager.Inst.Game.Exp;
            chargingSoure.Play();
            int nextExp = GetNextExp();
            float addExp = 0;
            while (gainExp > 0 && !SaveManager.Inst.Game.IsExpMax()) {
                // 経験値を1ゲージ分に加える
                addExp += addExpPerSec * Time.unscaledDeltaTime;
                if (addExp >= 1) {
                    // The step is capped at nextExp - tmpExp, so it never passes the next
                    // cumulative threshold and CheckExceed sees at most one crossing per step.
                    // With tmpExp 290, nextExp 300 and a of 15, only 10 is added.
                    int a = Mathf.Min(gainExp, (int) addExp);
                    // ランクアップするときに経験値が溢れないようにする
                    if (nextExp - tmpExp < a) {
                        a = nextExp - tmpExp;
                    }

                    SaveManager.Inst.Game.Exp += a;
                    gainExp -= a;

                    RefreshExp(true);
                    RefreshAddExp(gainExp);

                    //ランクアップ確認
                    int level = CheckExceed(tmpExp, SaveManager.Inst.Game.Exp);

                    //　ランクアップがあれば演出を行う
                    if (level != -1) {
                        // Counting pauses until the whole rank-up effect has finished.
                        yield return StartCoroutine(LevelUp(level));
                        // まだ残りがあれば続けます
                    }

                    // tmpExp and nextExp follow the new score, so the next step is capped against
                    // the following threshold.
                    tmpExp = SaveManager.Inst.Game.Exp;
                    nextExp = GetNextExp();
                    addExp -= (int) addExp;
                }

                yield return null;
            }

            // Refreshing without isJustEnabled makes a score on a threshold show the new level at
            // 0.
            RefreshExp();
            chargingSoure.Stop();
            scrollRect.IsScrollLock = false;
            disableCancel = false;
            GetComponent<GraphicRaycaster>().enabled = true;
        }

        /// <summary>
        /// Returns the first cumulative threshold above the saved score: with levelExps {100, 200,
        /// 300} and Exp 150, it returns 300. It returns -1 once the last threshold has been
        /// reached.
        /// </summary>
        private int GetNextExp() {
            int nextExp = 0;
            for (int i = 0; i < Consts.levelExps.Length; i++) {
                nextExp += Consts.levelExps[i];
                if (nextExp > SaveManager.Inst.Game.Exp) {
                    return nextExp;
                }
            }

            return -1;
        }

        /// <summary>
        /// Finds the first level whose cumulative threshold lies in (preExp, curExp] and plays
        /// exceedClip when one is found. With {100, 200, 300}, preExp 250 and curExp 300, the sums
        /// 100 and 300 give index 1, which is the rank 2 row.
        /// </summary>
        private int CheckExceed(int preExp, int curExp) {
            int nextExp = 0;

            for (int i = 0; i < Consts.levelExps.Length; i++) {
                nextExp += Consts.levelExps[i];
                if (nextExp > preExp && nextExp <= curExp) {
                    SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(exceedClip);
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// The charging sound stops for the gauge flash, scroll and row animation, and it restarts
        /// at the end so ExpAnim can continue counting.
        /// </summary>
        IEnumerator LevelUp(int level) {
            chargingSoure.Stop();
            SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(exceedClip);
            // ゲージが瞬く
            yield return StartCoroutine(FlashGauge());
            yield return new WaitForSecondsRealtime(0.25f);

            // ランクのリストを見てたら、次に開放されたランクの位置までスクロールする
            yield return StartCoroutine(Scroll(level));
            yield return new WaitForSecondsRealtime(0.25f);

            uiHeroine.Revive();
            SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(levelUpClip);
            yield return StartCoroutine(levelUpInfos[level].Animate());

            yield return new WaitForSecondsRealtime(1f);
            chargingSoure.Play();
        }

        // ランクアップ演出
        IEnumerator FlashGauge() {
            float tmpTime = 0f;

            while (tmpTime <= gaugeFlashDuration) {
                tmpTime += Time.unscaledDeltaTime;
                // Lerp010 of the progress is scaled by gaugeFlashPower and offset by 1, the same
                // base value RefreshExp uses for an empty gauge.
                gaugeImage.material.SetFloat(Consts.emissionPowerId, Utils.Lerp010(tmpTime / gaugeFlashDuration) * gaugeFlashPower+1);
                yield return null;
            }
        }

        // ただスクロールするだけ
        IEnumerator Scroll(int level) {
            // The scroll target is the row above the unlocked one, (row height + spacing) * (level
            // - 1), clamped to 0..640. Levels 0 and 1 give 0 and skip scrolling.
            float height = infoPrefab.GetComponent<RectTransform>().GetHeight();
            float spacing = menuContent.GetComponent<VerticalLayoutGroup>().spacing;

            // - でも止まる（scrollRectの値が40ずれる...）
            float to = Mathf.Clamp((height + spacing) * (level -1), 0, 640);

            if (to == 0) {
                yield break;
            }

            RectTransform menuContentRect = menuContent.GetComponent<RectTransform>();
            float from = menuContentRect.anchoredPosition.y;

            // Duration is distance over scrollSpeed. When from is already past to, the duration is
            // negative and the loop does not run.
            float duration = (to - from) / scrollSpeed;

            float tmpTime = 0f;
            while (tmpTime <= duration) {
                menuContentRect.SetAnchoredPositionY(Easings.Ease(from, to, tmpTime / duration, Ease.OutCubic));
                tmpTime += Time.unscaledDeltaTime;
                yield return null;
            }
        }

        public override void Activate() {
            base.Activate();
            SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(isGameOvered ? showAtGameOverClip : showClip);
            uiHeroine = SingletonMonoBehaviour<GUIManager>.Inst.GetUIHeroine();
            if (isGameOvered) {
                uiHeroine.SetDead();
            }

            // This flag is cleared only by OnEndAnimation or by the end of ExpAnim.
            disableCancel = true;

            levelUpPanel.OnActivate();
        }

        public override void Deactivate() {
            // ゲームオーバー時もマルバツのキャンセルによって落ちるのを防ぐ
            if (SingletonMonoBehaviour<GameManager>.Inst.IsGameOvered) {
                // During game over, base Deactivate and levelUpPanel.OnDeactivate are skipped.
                // isCalledDeactivate lets DeactivateAction run only once, and interaction is
                // turned off.
                if (isCalledDeactivate) return;
                isCalledDeactivate = true;
                canvasGroup.interactable = false;
                DeactivateAction.Invoke();
            } else {
                levelUpPanel.OnDeactivate();
                base.Deactivate();
            }
        }
        

        protected override void OnDeactivateComplete() {
            base.OnDeactivateComplete();
            // Once closing completes, the heroine is hidden and LevelUpEnd is sent to KdSubject
            // listeners.
            uiHeroine.gameObject.SetActive(false);
            KdSubject.Trigger(new SystemEventData(SystemEventTypes.LevelUpEnd));
        }

        private void OnDisable() {
            if (SingletonMonoBehaviour<GameManager>.Inst.IsGameOvered) {
                // The blur is hidden here only during game over.
                blurBackground.Hide();
            }
        }
    }
}
