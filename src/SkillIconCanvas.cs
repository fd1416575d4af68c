/*
 * Keeps a row of SkillIcons in step with PlayerStatus.Current.OwnSkills and with events received
 * through KdSubject. Awake builds the list and two reusable fade tweens before OnEnable registers
 * the listener. OnTrigger appends an icon on SkillAdd and rebuilds every icon on SkillRemove.
 * During battle rooms it fades out and freezes the icons, and on DungeonInit it shifts the row.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Alvimex {
    public class SkillIconCanvas : MonoBehaviour,IObserver<SystemEventData> {
        [SerializeField]
        private SkillIcon skillIconPrefab;
        [SerializeField]
        private RectTransform iconParent=default;
        [SerializeField]
        private float dungeonX=-506f;

        
        private List<SkillIcon> icons=default;

        private CanvasGroup canvasGroup = default;
        private Tweener fadeIn = default;
        private Tweener fadeOut = default;

        void Awake() {
            canvasGroup = GetComponent<CanvasGroup>();

            // Autokill is off and both tweens start paused, so each Restart replays the same
            // tween. SetUpdate(true) runs them on unscaled time, and SetLink ties their life to
            // this GameObject.
            fadeIn = canvasGroup.DOFade(1,0.2f).SetUpdate(true).SetLink(gameObject).SetAutoKill(false).Pause();
            fadeOut = canvasGroup.DOFade(0,0.2f).SetUpdate(true).SetLink(gameObject).SetAutoKill(false).Pause();

            // The capacity leaves room for three skills added later without growing the list.
            icons = new List<SkillIcon>(PlayerStatus.Current.OwnSkills.Count+3);
            Init();
        }

        private void Init() {
            foreach (var ownSkill in PlayerStatus.Current.OwnSkills) {
                AddIcon(ownSkill);
            }

            // Alpha 0 hides the canvas while no icon exists.
            canvasGroup.alpha = IsEnabled()?1:0;
        }

        private bool IsEnabled() {
            return icons.Count>0;
        }

        private void AddIcon(SkillIds id) {
            var icon = Instantiate(skillIconPrefab,iconParent);
            icon.Init(id);
            icons.Add(icon);
        }

        private void ToggleFreeze(bool freeze) {
            foreach (var sk in icons) {
                sk.ToggleFreeze(freeze);
            }
        }

        public void OnTrigger(SystemEventData eventData) {
            if (eventData.eventType == SystemEventTypes.SkillAdd) {
                // data carries the skill id. The canvas is shown at once, without fading.
                var id = (SkillIds) eventData.data;
                AddIcon(id);
                canvasGroup.alpha = 1;
            } else if (eventData.eventType == SystemEventTypes.SkillRemove) {
                // Instead of finding one icon, every icon is destroyed and rebuilt from OwnSkills.
                icons.Clear();
                iconParent.DestroyChildren();
                Init();
            } else if (eventData.eventType == SystemEventTypes.BattleRoomStart) {
                // With no icons the canvas stays hidden and neither tween plays.
                if (IsEnabled()) {
                    fadeOut.Restart();
                    ToggleFreeze(true);
                }
            } else if (eventData.eventType == SystemEventTypes.BattleRoomEnd) {
                if (IsEnabled()) {
                    fadeIn.Restart();
                    ToggleFreeze(false);
                }
            } else if (eventData.eventType == SystemEventTypes.DungeonInit) {
                iconParent.SetAnchoredPositionX(dungeonX);
                // The row starts at dungeonX, and its width adds dungeonX to the screen width;
                // with the default -506, it is 506 narrower than the screen.
                iconParent.SetWidth(Consts.screenWidth+dungeonX);
            }
        }

        protected virtual void OnEnable() {
            KdSubject.AddListener(this);
        }

        protected virtual void OnDisable() {
            KdSubject.RemoveListener(this);
        }
    }
}
