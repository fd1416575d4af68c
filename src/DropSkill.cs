/*
 * A skill pickup. Init chooses its look and explanation key, a hit shows the item bubble at
 * fukidashiPoint, and Consume gives the skill to the player. While enabled it listens for player
 * events, so a GunCustomize bubble that is showing refreshes when the equipped gun changes.
 */
using Alvimex;
using Spine.Unity;
using UnityEngine;

namespace Alvimex {

    public class DropSkill : DropItem, IObserver<PlayerEventData> {

        public SkillIds Id { get; private set; }

        [SerializeField]
        private PlayerShieldKun shieldKunPrefab;

        /// <summary>
        /// The key is the skill name plus "_Explain"; only the GunCustomize path translates it here
        /// before display.
        /// </summary>
        private string explain;

        /// <summary>
        /// SkillIds.None hides the object and leaves Id unchanged. ShieldKun shows a child prefab
        /// in place of the skeleton, and shop items get no rarity effect.
        /// </summary>
        public void Init(SkillIds id) {
            if (id == SkillIds.None) {
                gameObject.SetActive(false);
                return;
            }
            Id = id;
            explain = SkillLoader.ToString(id) + "_Explain";
            if (id == SkillIds.ShieldKun) {
                skAnimation.gameObject.SetActive(false);
                Instantiate(shieldKunPrefab, transform).main.SetLocalPositionZ(0.5f);
            } else {
                skAnimation.AnimationState.SetAnimation(0, SkillLoader.ToString(id), true);
                skAnimation.GetComponent<SkillMaterialSetter>().Init(id);
            }
            if (!IsShopItem()) {
                SetItemEffect(SkillLoader.GetSkillSetting(id).Rare5);
            }
        }

        public override void OnHit() {
            base.OnHit();
            ShowFukidashi();
        }

        private void ShowFukidashi() {
            string ex = explain;
            if (Id == SkillIds.GunCustomize) {
                ex = LangManager.Inst.GetWord(explain);
                OwnedGun eg = PlayerStatus.Current.EquipedGun;
                if (eg != null) {
                    // Language 0 puts the gun name after a space; every other language puts it on
                    // a new line.
                    if ((int)SaveManager.Inst.Global.lang == 0) {
                        ex += " (";
                    } else {
                        ex += "\n(";
                    }
                    ex += LangManager.Inst.GetWord(GunLoader.ToString(eg.id)) + ")";
                }
            }
            fukidashiPoint.ShowItem(SkillLoader.ToString(Id), ex, SkillLoader.GetSkillSetting(Id).Rare5, null);
        }

        public override void SetShopItem(ShopData shopItem) {
            base.SetShopItem(shopItem);
            // Init runs after the base shop setup, with the id taken from the shop data.
            Init(shopItem.skillId);
        }

        protected override void Consume() {
            getEffect.Play(PlayingManager.Inst.Player.transform.position, Vector3.forward);
            PlayerStatus.Current.GainSkill(Id);
            Despawn();
        }

        /// <summary>
        /// The bubble is rebuilt only while it is showing, so the gun name in it stays current.
        /// </summary>
        public void OnTrigger(PlayerEventData eventData) {
            if (Id == SkillIds.GunCustomize) {
                if (eventData.eventType == PlayerEventTypes.ChangeGun) {
                    if (fukidashiPoint.IsShowing()) {
                        ShowFukidashi();
                    }
                }
            }
        }

        protected virtual void OnEnable() {
            Alvimex.KdSubject.AddListener<Alvimex.PlayerEventData>(this);
        }

        protected virtual void OnDisable() {
            Alvimex.KdSubject.RemoveListener<Alvimex.PlayerEventData>(this);
        }

    }

}
