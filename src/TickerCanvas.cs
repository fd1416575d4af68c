/*
 * Shows a banner that slides in with the name, explanation, rarity frame and Spine icon of a newly
 * added skill or gun, stays for displayDuration, then slides out. Events from KdSubject drive it:
 * add events call Set, leaving a room starts hiding, and the gun-change menu fades it out and back
 * in. Update runs a four-state machine through ChangeState and sweeps a shine across the icon once
 * the slide-in ends; the fade uses unscaled time and fadeSpeed, while the slide, display and shine
 * use scaled time.
 */
using UnityEngine;
using TMPro;
using Spine;
using Spine.Unity;
using UnityEngine.UI;
using DG.Tweening;

namespace Alvimex
{
    /// <summary>
    /// スキル/銃のなまえとアイコンの表示
    /// </summary>
    public class TickerCanvas : MonoBehaviour, IObserver<SystemEventData>
    {
        enum States { Show, Hide, ToShow, ToHide }
        [SerializeField] SkeletonGraphic skillSkGraphic;
        [SerializeField] SkeletonGraphic gunSkGraphic;
        [SerializeField] Image iconFrame;
        [SerializeField] Sprite[] rareSprites;
        [SerializeField] GameObject[] emissionImages;
        [SerializeField] LocalizeTextMeshPro title;
        [SerializeField] LocalizeTextMeshPro explain;
        [SerializeField] LocalizeTextMeshPro bonus; //ガンの最大弾薬量の増加
        [SerializeField] RectTransform rectTransform;
        [SerializeField] float displayDuration;
        [SerializeField] float showHideDuration;
        [SerializeField] float y;
        [SerializeField] RectTransform shine;
        [SerializeField] float shineDuration;
        [SerializeField] float fadeSpeed;
        Canvas canvas;
        CanvasGroup canvasGroup;
        /// <summary>
        /// Starting in ToHide means the first frames ease it to 0 and call OnHide, so the banner
        /// begins hidden.
        /// </summary>
        States state = States.ToHide;
        float tmpTime;
        /// <summary>
        /// Start point of the shine sweep, which ends at (182, -182).
        /// </summary>
        Vector2 shineDefaultPos = new Vector2(-19.4f, 19.4f);
        float shineTmpTime;
        /// <summary>
        /// -1 fades out, 1 fades in, 0 holds; alpha is clamped to 0..1.
        /// </summary>
        int canvasGroupAlphaDir;
        bool playingShine;

        void Awake()
        {
            canvas = GetComponent<Canvas>();
            canvasGroup = GetComponent<CanvasGroup>();
        }

        void Update()
        {
            if (state == States.Hide) return;

            //フェードは1秒に満たなかったり、Time.scale=0中だったりするので別で処理する。fadeSpeed固定
            canvasGroup.alpha = Mathf.Clamp01(canvasGroup.alpha + canvasGroupAlphaDir * Time.unscaledDeltaTime * fadeSpeed);

            // Scaled time, so the slide and display timers stop while Time.timeScale is 0, unlike
            // the fade.
            tmpTime += Time.deltaTime;

            // The shine waits while sliding in, then advances over shineDuration.
            if (playingShine && state != States.ToShow)
            {
                shineTmpTime += Time.deltaTime;
                shine.anchoredPosition = Vector2.Lerp(shineDefaultPos, new Vector2(182, -182), shineTmpTime / shineDuration);

                if (shineTmpTime >= shineDuration)
                {
                    playingShine = false;
                }
            }

            if (state == States.Show)
            {
                if (tmpTime >= displayDuration)
                {
                    ChangeState(States.ToHide);
                }
            }
            else if (state == States.ToShow)
            {
                // tmpTime / showHideDuration is the ease progress; e.g. with duration 0.5, tmpTime
                // 0.25 gives progress 0.5 along the OutCubic curve from 0 to y.
                rectTransform.SetAnchoredPositionY(Easings.Ease(0, y, tmpTime / showHideDuration, Ease.OutCubic));
                if (tmpTime >= showHideDuration)
                {
                    ChangeState(States.Show);
                }
            }
            else if (state == States.ToHide)
            {
                rectTransform.SetAnchoredPositionY(Easings.Ease(y, 0, tmpTime / showHideDuration, Ease.OutCubic));
                if (tmpTime >= showHideDuration)
                {
                    // Disables the canvas and both icons before entering Hide, where Update stops.
                    OnHide();
                    ChangeState(States.Hide);
                }
            }
        }

        void OnHide()
        {
            canvas.enabled = false;
            skillSkGraphic.gameObject.SetActive(false);
            gunSkGraphic.gameObject.SetActive(false);
        }

        void ChangeState(States newState)
        {
            // Same state, or Hide to ToHide, is ignored; ToHide and ToShow reverse into each other
            // without resetting tmpTime; Show to ToShow only resets tmpTime, so a new item
            // arriving while shown restarts the display time without sliding again; every other
            // change resets tmpTime and sets the state.
            if (state == newState) return;

            if (state == States.Hide && newState == States.ToHide) return; //OnHideが二度呼ばれるのを防ぐ
            if (state == States.ToHide && newState == States.ToShow
            || state == States.ToShow && newState == States.ToHide)
            {
                state = newState;
                return;
            }

            tmpTime = 0;

            if (state == States.Show && newState == States.ToShow)
            {
                return;
            }
            state = newState;
        }

        void SetSkill(SkillIds id)
        {
            skillSkGraphic.gameObject.SetActive(true);
            gunSkGraphic.gameObject.SetActive(false);

            Set(SkillLoader.GetSkillSetting(id).Rare5, skillSkGraphic, SkillLoader.ToString(id));
        }

        void SetGun(GunIds id)
        {
            // Handgun additions show no banner.
            if (id == GunIds.Handgun) return;

            skillSkGraphic.gameObject.SetActive(false);
            gunSkGraphic.gameObject.SetActive(true);

            string b = null;
            // The ammo bonus line appears only with MaxAmmoUp, with {ammo} replaced by the owned
            // gun's bonus.
            if (PlayerStatus.Current.HasSkill(SkillIds.MaxAmmoUp))
            {
                int i = PlayerStatus.Current.GetOwnedGun(id).GetBonusAmmo();
                b = LangManager.Inst.GetWord("AmmoBonus").Replace("{ammo}", i.ToString());
            }

            gunSkGraphic.timeScale = 0;
            Set(GunLoader.GetGun(id).Rare5, gunSkGraphic, GunLoader.ToString(id), b);
        }

        /// <summary>
        /// スキル/銃のなまえと説明を表示
        /// </summary>
        void Set(int rare, SkeletonGraphic sg, string idStr, string bonusStr = null)
        {
            title.SetId(idStr);
            title.SetScale();

            explain.SetId(idStr + "_Explain");
            explain.ForceMeshUpdate();
            // ForceMeshUpdate runs first so lineCount matches the new text; the height is lines ×
            // fontSize × 1.2, e.g. 3 lines at 20 gives 72.
            explain.GetComponent<RectTransform>().SetHeight(explain.textInfo.lineCount * explain.fontSize * 1.2f);

            bonus.gameObject.SetActive(bonusStr != null);
            bonus.text = bonusStr;

            for (int i = 0; i < emissionImages.Length; i++)
            {
                if (emissionImages[i] == null) continue;
                emissionImages[i].SetActive(i == rare);
            }
            iconFrame.sprite = rareSprites[rare];
            sg.AnimationState.SetAnimation(0, idStr, true);
            sg.SetAdditive(idStr);
            sg.SetRectByMeshBounds();
            // Resets the shine to its start, shows the canvas at full alpha with no fade, and
            // starts showing.
            shine.anchoredPosition = shineDefaultPos;

            canvas.enabled = true;
            canvasGroup.alpha = 1;
            canvasGroupAlphaDir = 0;
            playingShine = true;
            shineTmpTime = 0;
            ChangeState(States.ToShow);
        }

        public void OnTrigger(SystemEventData eventData)
        {
            //ボスラッシュ中は表示しない
            if (SingletonMonoBehaviour<GameManager>.Inst.IsVirtualBossBattle()) return;

            if (eventData.eventType == SystemEventTypes.SkillAdd)
            {
                SetSkill((SkillIds)eventData.data);
            }
            else if (eventData.eventType == SystemEventTypes.GunAdd)
            {
                SetGun((GunIds)eventData.data);
            }
            else if (eventData.eventType == SystemEventTypes.ExitRoom)
            {
                ChangeState(States.ToHide);
            }
            else if (eventData.eventType == SystemEventTypes.GunChangeMenuStart)
            {
                // Fades at fadeSpeed alpha per unscaled second; e.g. fadeSpeed 4 goes from 1 to 0
                // in 0.25 s while the timers keep running.
                canvasGroupAlphaDir = -1;
            }
            else if (eventData.eventType == SystemEventTypes.GunChangeMenuEnd)
            {
                canvasGroupAlphaDir = 1;
            }
        }

        protected virtual void OnEnable()
        {
            // Events are received only while the component is enabled.
            KdSubject.AddListener<SystemEventData>(this);
        }

        protected virtual void OnDisable()
        {
            KdSubject.RemoveListener<SystemEventData>(this);
        }
    }
}
