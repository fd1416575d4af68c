/*
 * One selectable entry for an owned gun: it shows the gun's Spine pose, localized name,
 * three-digit ammo counter and upgrade badge. It reports select and submit to whoever assigned
 * OnSelectGun and OnSubmitGun. Init fills it from an OwnedGun and resets leftover upgrade effects,
 * so pooled instances can be reused. StartSelectorAnim and StartSelectorHideAnim drive a slide
 * that Update advances in unscaled time. Two special guns also get their name colour switched each
 * frame according to the player's HP state.
 */
using DG.Tweening;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Alvimex
{
    public class GunUI : KdSelectable
    {
        public SkeletonGraphic skGraphic;
        public RectTransform Rt { get; private set; }
        public CanvasGroup CanvasGroup { get; private set; }
        public CanvasGroup ParentCanvasGroup { get; set; }
        public OwnedGun OwnedGun { get; private set; }
        public Spine.TrackEntry Track { get; private set; }
        public UnityAction<OwnedGun> OnSubmitGun { get; set; }
        public UnityAction<OwnedGun> OnSelectGun { get; set; }
        public GameObject locked;

        [SerializeField] private LocalizeTextMeshPro gunNameText = default;
        [SerializeField] private Sprite[] numSprites = default;
        [SerializeField] private GunAmmoNum[] gunAmmoNum = default;
        [SerializeField] private bool isMainUI = default;
        [SerializeField] private Image background = default;

        /// <summary>
        /// Compared against the parent canvas group's alpha in OnMove, not against a time.
        /// </summary>
        [SerializeField] private float moveEnableTime = 0.7f;

        [SerializeField] private GameObject upgraded = default;
        [SerializeField] private RectTransform upgradStarEmission = default;
        [SerializeField] private Image upgradeBackgroundEmission = default;
        [SerializeField] private float upgradeScale = default;
        [SerializeField] private float upgradeStarDuration = default;
        [SerializeField] private float upgradeBackgroundDuration = default;
        [SerializeField] private float upgradeInterval = default;
        [SerializeField] private UISquareInline squareLine = default;

        private float animDuration;
        /// <summary>
        /// Starts high so Update skips the slide until StartSelectorAnim resets it.
        /// </summary>
        private float tmpTime = 9999;
        private Vector2 startPos;
        private Vector2 endPos;

        private Coroutine upgradeCoroutine;

        /// <summary>
        /// Used when the HP-dependent gun's condition holds; heartGunDisabledColor is used
        /// otherwise.
        /// </summary>
        private Color heartGunColor = new Color(1, 0.3019608f, 0.509804f);
        private Color heartGunDisabledColor = new Color(0.5f, 0.5f, 0.5f);

        protected override void Awake()
        {
            base.Awake();
            // Outside play mode Awake stops after base, so Rt, CanvasGroup and the ammo digits
            // stay uninitialised; Update returns early too.
            if (!Application.isPlaying) return;
            Rt = GetComponent<RectTransform>();
            CanvasGroup = GetComponent<CanvasGroup>();
            foreach(var ammo in gunAmmoNum)
            {
                ammo.Init(numSprites, isMainUI);
            }
        }

        /// <summary>
        /// Splits ammo into three digits, least significant first. Example: 42 gives digit 2, then
        /// 4, then a blank third slot because both the digit and the remaining value are zero. An
        /// ammo of 0 blanks all three slots.
        /// </summary>
        public void RefreshAmmo(bool needAnim)
        {
            if (OwnedGun == null) return;
            int num = OwnedGun.ammo;

            for (int i = 0; i < 3; i++)
            {
                int one = num % 10;
                num /= 10;

                if (needAnim)
                    gunAmmoNum[i].Shot(one == 0 && num == 0 ? -1 : one, OwnedGun.Data.cooldown * SingletonMonoBehaviour<PlayingManager>.Inst.Player.Gun.CooldownMulti * OwnedGun.cooldownMulti);
                else
                    gunAmmoNum[i].Set(one, one == 0 && num == 0);
            }
        }

        /// <summary>
        /// Last shown condition for whichever HP-dependent gun this is; lets HeartGunCheck recolour
        /// only on a change.
        /// </summary>
        private bool tmpHeartGunOK;
        protected override void Update()
        {
            if (!Application.isPlaying) return;
            HeartGunCheck();
            // base.Update runs only while a slide is in progress.
            if (tmpTime > animDuration) return;

            base.Update();
            tmpTime += Time.unscaledDeltaTime;
            // The ease factor is elapsed over duration; on the final frame it may slightly exceed
            // 1.
            Rt.anchoredPosition = Easings.Ease(startPos, endPos, tmpTime / animDuration, Ease.OutCubic);
        }

        public override void OnMove(AxisEventData eventData)
        {
            // Blocks navigation until the menu's fade-in passes this alpha; with the default 0.7
            // that is 70% of the fade-in duration.
            if (ParentCanvasGroup != null && ParentCanvasGroup.alpha < moveEnableTime)
                return;
            base.OnMove(eventData);
        }

        private void HeartGunCheck(bool isForce = false)
        {
            if (OwnedGun == null) return;

            if (OwnedGun.id == GunIds.FullHpGun)
            {
                bool current = PlayerStatus.Current.IsHpFull();

                // isForce skips the cache, so Init can re-apply the colour after setting the name
                // to white.
                if (!isForce && current == tmpHeartGunOK) return;
                tmpHeartGunOK = current;

                if (tmpHeartGunOK)
                    gunNameText.color = heartGunColor;
                else
                    gunNameText.color = heartGunDisabledColor;
            }
            else if(OwnedGun.id == GunIds.PinchGun)
            {
                bool current = HpGunTrigger.IsPinchHp();

                if (!isForce && current == tmpHeartGunOK) return;
                tmpHeartGunOK = current;

                if (tmpHeartGunOK)
                    gunNameText.color = heartGunColor;
                else
                    gunNameText.color = heartGunDisabledColor;
            }
        }

        public void UpgradeAnim()
        {
            // The handle is kept so Init can stop this coroutine when the item is reused.
            upgradeCoroutine = StartCoroutine(UpgradeAnimCoroutine());
        }

        private IEnumerator UpgradeAnimCoroutine()
        {
            upgradeBackgroundEmission.gameObject.SetActive(true);
            float tmpTime = 0;
            Color c = upgradeBackgroundEmission.color;

            while(tmpTime <= upgradeBackgroundDuration)
            {
                // Alpha rises from 0 to 0.25 at half the duration and falls back to 0 at the end;
                // for example t = d/2 gives PingPong(1, 1) / 4 = 0.25.
                c.a = Mathf.PingPong(tmpTime * 2 / upgradeBackgroundDuration, 1) / 4;
                upgradeBackgroundEmission.color = c;
                // Uses scaled time and also waits out frames where the time scale is zero, so this
                // effect pauses with the game, unlike the selector slide.
                tmpTime += Time.deltaTime;
                yield return null;

                while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0())
                    yield return null;
            }
            upgradeBackgroundEmission.gameObject.SetActive(false);
            yield return new WaitForSeconds(upgradeInterval);

            upgradStarEmission.gameObject.SetActive(true);
            upgradStarEmission.localScale = Vector3.one * upgradeScale;
            tmpTime = 0;
            while (tmpTime <= upgradeStarDuration)
            {
                tmpTime += Time.deltaTime;

                // Star shrinks from upgradeScale to normal size; then the permanent upgraded badge
                // replaces it.
                upgradStarEmission.localScale = Vector3.Lerp(Vector3.one * upgradeScale, Vector3.one, tmpTime / upgradeStarDuration);
                yield return null;

                while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0())
                    yield return null;
            }
            upgradStarEmission.gameObject.SetActive(false);
            upgraded.SetActive(true);
        }

        public void StartSelectorAnim(Vector2 start, Vector2 end, float duration)
        {
            // Reset alongside tmpTime, so the next Update starts the slide from this position.
            Rt.anchoredPosition = startPos = start;
            endPos = end;
            tmpTime = 0;
            animDuration = duration;
        }

        public void StartSelectorHideAnim()
        {
            // Swapping the endpoints replays the slide backwards and reuses the last duration.
            Vector2 temp = endPos;
            endPos = startPos;
            startPos = temp;
            tmpTime = 0;
        }

        public void Init(OwnedGun ownedGun)
        {
            OwnedGun = ownedGun;
            // A null gun is stored so RefreshAmmo and HeartGunCheck become no-ops.
            if (ownedGun == null) return;

            string gunName = GunLoader.ToString(ownedGun.id);
            Track = skGraphic.AnimationState.SetAnimation(0, GunLoader.ToStringGunUIAnim(ownedGun.id), false);
            skGraphic.SetAdditive(gunName);
            // Zero time scale holds the track in place instead of playing it.
            Track.TimeScale = 0;
            // Runs after the animation is set so the rect fits this gun's mesh.
            skGraphic.SetRectByMeshBounds();
            gunNameText.text = LangManager.Inst.GetWord(gunName);
            gunNameText.color = Color.white;

            RefreshAmmo(false);
            upgraded.SetActive(ownedGun.isUpgraded);
            // Stops an upgrade effect left from a previous gun and hides its effect objects before
            // the badge is set from isUpgraded.
            MyExtensions.StopCoroutineNullOK(this, upgradeCoroutine);
            if (upgradStarEmission != null) upgradStarEmission.gameObject.SetActive(false);
            if (upgradeBackgroundEmission != null) upgradeBackgroundEmission.gameObject.SetActive(false);
            HeartGunCheck(true);
        }

        public void PopulateMesh()
        {
            squareLine.SetVerticesDirty();
        }

        protected override void OnSelect()
        {
            base.OnSelect();
            if (OnSelectGun != null)
                OnSelectGun.Invoke(OwnedGun);
        }

        protected override void Submit()
        {
            base.Submit();

            // Submit is forwarded only while the item is interactable.
            if (IsInteractable() && OnSubmitGun != null)
                OnSubmitGun.Invoke(OwnedGun);
        }
    }
}
