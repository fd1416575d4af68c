/*
 * Shows the stage's remaining lucky-up count as localized text, with blinking color while the
 * count is exactly one. While enabled it listens for system events, fading out when a battle room
 * starts and back in when it ends. After a battle room ends it refreshes the count, or destroys
 * itself once the count reaches zero.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// ラッキーアップの表示を管理するCanvas
    /// </summary>
    public class LuckyUpCanvas : MonoBehaviour, IObserver<SystemEventData>
    {
        [SerializeField] private LocalizeTextMeshPro countText;
        [SerializeField] private BlinkColor blinkColor;
        [SerializeField] private float blinkExitTime = 5f;
        
        private CanvasGroup canvasGroup;

        private void Awake()
        {
            // OnTrigger fades through this CanvasGroup, so the component must sit on the same
            // object.
            canvasGroup = GetComponent<CanvasGroup>();
        }

        private void Start()
        {
            Refresh();
        }

        private void Refresh()
        {
            var word = LangManager.Inst.GetWord("LuckyUpCount").Replace("%s", StageStatus.Current.luckUpCount.ToString());
            // English only: a count of 2 appends "s", while 1 keeps the singular word.
            if (SaveManager.Inst.Global.lang is Languages.En)
            {
                if (StageStatus.Current.luckUpCount > 1)
                {
                    word += "s";
                }
            }
            countText.text = word;
            RefreshColor();
        }

        public void OnTrigger(SystemEventData eventData)
        {
            if (eventData.eventType == SystemEventTypes.BattleRoomStart)
            {
                // SetLink ties the tween to this object, so destroying it kills the tween.
                canvasGroup.DOFade(0, 0.2f).SetLink(gameObject);
            }else if (eventData.eventType == SystemEventTypes.BattleRoomEnd)
            {
                // The count is read one frame after the end event, not at the event itself.
                this.InvokeDelayFrame(1, () =>
                {
                    if (StageStatus.Current.luckUpCount == 0)
                    {
                        // Returning here skips the fade and Refresh on the destroyed object.
                        Destroy(gameObject);
                        return;
                    }
                    canvasGroup.DOFade(1, 0.2f).SetLink(gameObject);
                    Refresh();
                });
            }
        }

        private void RefreshColor()
        {
            if (StageStatus.Current.luckUpCount == 1)
            {
                blinkColor.enabled = true;
                // With the default of 5, blinking stops after 5 seconds and the color resets to
                // white.
                this.InvokeDelayTime(blinkExitTime, () =>
                {
                    blinkColor.enabled = false;
                    blinkColor.SetColor(Color.white);
                });
            }
            else
            {
                blinkColor.SetColor(Color.white);
            }
        }

        protected virtual void OnEnable()
        {
            // Paired with OnDisable, so a disabled canvas receives no events.
            KdSubject.AddListener(this);
        }

        protected virtual void OnDisable()
        {
            KdSubject.RemoveListener(this);
        }
    }
}
