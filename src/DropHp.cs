/*
 * Sets up a chocolate-bar HP pickup whose amount comes from SetHp, called directly or through
 * SetShopItem. SetHp picks the sprite and effects, builds the title key, and hides the item when
 * the no-chocolate challenge is active. On hit, the explanation shows the amount, raised by one
 * and highlighted when the HpRecoveryPlus skill is owned. On consume, a player at full HP gets a
 * message and a retry interval and the item stays; otherwise HP is restored and the item despawns.
 */
using System;
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// HPドロップアイテム.
    /// </summary>
    public class DropHp : DropItem
    {
        [SerializeField] int hp;
        [SerializeField] SpriteRenderer spriteRenderer;
        [SerializeField] Sprite[] hpSprites;
        [SerializeField] GameObject[] effects;
        [SerializeField] GameObject effectHp5;
        [SerializeField] GameObject itemEffectPrefab;
        [SerializeField] AudioClip enoughClip;
        
        string title;
        /// <summary>
        /// Rich-text color tag wrapped around the raised amount in the explanation.
        /// </summary>
        static string gradeUpColor = "<color=#6AEDCE>";

        public void SetHp(int n)
        {
            hp = n;
            // Sprite and effect index: hp 1 maps to 0, hp 2 to 1, and hp 3 or more to 2. Zero or
            // negative hp also maps to 0.
            int index = Mathf.Clamp(n - 1, 0, 2);
            spriteRenderer.sprite = hpSprites[index];
            if (hp >= 5)
            {
                effectHp5.SetActive(true);
            }
            effects[index].SetActive(true);

            title = "ChocoBar" + hp.ToString();
            if (!IsShopItem())
            {
                var effect = Instantiate(itemEffectPrefab, transform);
                // Non-shop items get an aura scaled 0.8 for hp 1 and 1.2 for hp 3 or more. For hp
                // 2 the aura keeps its prefab scale.
                if (hp == 1)
                {
                    effect.transform.localScale = Vector3.one * 0.8f;
                }else if (hp >= 3)
                {
                    effect.transform.localScale = Vector3.one * 1.2f;
                }
            }
            if (Challenge.IsNoChoco())
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 衝突時.
        /// </summary>
        public override void OnHit()
        {
            base.OnHit();
            string explain = LangManager.Inst.GetWord("ChocoBar_Explain");
            string replace;
            // The "%s" placeholder receives the amount that Consume will actually heal, and with
            // the skill the "GradeUp" word is appended.
            if (PlayerStatus.Current.HasSkill(SkillIds.HpRecoveryPlus))
            {
                replace = gradeUpColor + (hp + 1).ToString() + "</color>";
                explain = explain.Replace("%s", replace);
                explain = explain + " " + LangManager.Inst.GetWord("GradeUp");
            }
            else
            {
                replace = hp.ToString();
                explain = explain.Replace("%s", replace);
            }
            fukidashiPoint.ShowItem(title,explain);
        }

        public override void SetShopItem(ShopData shopItem)
        {
            base.SetShopItem(shopItem);
            SetHp(shopItem.hp);
        }

        protected override void OnEnough()
        {
            FloatingObjectSpanwer.Inst.ShowFullText();
        }

        /// <summary>
        /// 消費処理.
        /// </summary>
        protected override void Consume()
        {
            if (PlayerStatus.Current.IsHpFull())
            {
                SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(enoughClip);
                FloatingObjectSpanwer.Inst.ShowFullText();
                // Sets the base class's interval and returns without despawning, so the item stays
                // where it is.
                cantGetIntervalTime = cantGetIntervalDuration;
                return;
            }
            PlayingManager.Inst.Player.Emote(Emos.Heart);
            getEffect.Play(PlayingManager.Inst.Player.transform.position, Vector3.forward).transform.parent = PlayingManager.Inst.Player.transform;
            var bonus = PlayerStatus.Current.HasSkill(SkillIds.HpRecoveryPlus) ? 1 : 0;
            // Healing includes the skill bonus, but AddGetHp records only the item's own hp. For
            // example, hp 2 with the skill heals 3 and records 2.
            PlayerStatus.Current.HpRecovery(this.hp + bonus);
            PlayerStatus.Current.AddGetHp(this.hp);
            Despawn();
        }
    }
}
