/*
 * Implements one of three bonus chocolates, whose id (0, 1 or 2) selects knife damage, move speed
 * or critical rate. Init must run before anything else: it stores the id and the selection
 * callback and tints the paper sprite, glow and flash particles from the static tables. On hit, a
 * speech bubble shows the localized title and a "current → after" preview built from PlayerStatus.
 * On consume, the matching stat is raised, the player's abilities are reset and the callback
 * fires. Disabling the object finishes any open bubble.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Alvimex
{
    public class BonusChoco : DropItem
    {
        [SerializeField] SpriteRenderer paperSr;
        [SerializeField] SpriteRenderer GlowSr;
        [SerializeField] ParticleSystem flashParticle;
        [SerializeField] private float moveSpeedMulti;
        [SerializeField] private int criticalPercent;
        [SerializeField] private int knifeDamageAdd;
        [SerializeField] private FukidashiAlignCenter fukidashiPrefab;

        /// <summary>
        /// Hue, glow and particle tables are parallel arrays indexed by id, so id must be 0 to 2 or
        /// Init throws.
        /// </summary>
        static int[] hues = new int[]
        {
            180,40,300,
        };

        static Color[] glowColors = new Color[]
        {
            new Color(0.6196079f,0.9231808f,1),
            new Color(0.9959283f,1,0.6196079f),
            new Color(0.852942f,0.6196079f,1),
        };
        static Color[] particleStartColors = new Color[]
        {
            new Color(0,0.5608265f,0.7058824f),
            new Color(0.7058824f,0.6815938f,0),
            new Color(0.6663251f,0.25178f,0.7735849f),
        };
        static Color[] particleEndColors = new Color[]
        {
            new Color(0.5333334f,0.8145396f,1),
            new Color(1,0.9882379f,0.5333334f),
            new Color(0.9028496f,0.5333334f,1),
        };

        private int id;
        private UnityAction callback;
        private FukidashiAlignCenter fukidashi;

        public void Init(int id,UnityAction callback)
        {
            this.id = id;
            this.callback = callback;
            paperSr.material.SetFloat("_Hue",hues[id]);
            GlowSr.color = glowColors[id];
            var m = flashParticle.main;
            // The flash particles start with a random color between the id's start-table and
            // end-table entries.
            m.startColor = new ParticleSystem.MinMaxGradient()
            {
                colorMin =  particleStartColors[id],
                colorMax =  particleEndColors[id],
            };
        }

        public override void OnHit()
        {
            base.OnHit();
            // The title key is "BonusChoco" followed by the id, e.g. "BonusChoco1".
            string title = LangManager.Inst.GetWord("BonusChoco" + id.ToString());
            // The bubble is created on the first hit under the spawner's transform and reused on
            // later hits.
            if (fukidashi == null)
            {
                fukidashi = Instantiate(fukidashiPrefab, FloatingObjectSpanwer.Inst.transform);
            }
            fukidashi.ShowCenter(fukidashiPoint.transform, title,GetParamStr());
        }

        protected override void HideFukidashi()
        {
            if (fukidashi != null)
            {
                fukidashi.Finish(true);
            }
        }

        private string GetParamStr()
        {
            var p = PlayingManager.Inst.Player;
            string origin;
            string add;
            if (id == 0)
            {
                // Current knife damage is a base of 20 plus both bonus sources; the preview adds
                // this item's knifeDamageAdd to that total.
                var damage = 20 + PlayerStatus.Current.knifeDamageAdd + p.Melee.DamageAdd;
                origin=damage.ToString();
                add=(damage + knifeDamageAdd).ToString();
            }else if (id == 1)
            {
                // Speed is shown as the part of the multiplier above 1.0, plus the WalkSpeedUp
                // skill value when that skill is owned, in whole percent rounded away from zero.
                // For example, a multiplier of 1.1 and this item's 0.05 give "10% → 15%".
                var speed =  PlayerStatus.Current.moveSpeedMulti - 1;
                if (PlayerStatus.Current.HasSkill(SkillIds.WalkSpeedUp))
                {
                    speed += SkillLoader.GetSkillSetting(SkillIds.WalkSpeedUp).fVal1;
                }
                origin= (int)Math.Round(speed * 100f, 0, MidpointRounding.AwayFromZero) + "%";
                add = (int)Math.Round(speed * 100f + moveSpeedMulti * 100f, 0, MidpointRounding.AwayFromZero) + "%";
            }else
            {
                // Any id other than 0 or 1 previews the critical percentage.
                origin=PlayerStatus.Current.criticalPercent + "%";
                add=(PlayerStatus.Current.criticalPercent + criticalPercent) + "%";
            }
            return origin + " → " + add;
        }

        protected override void Consume()
        {
            var pos = PlayingManager.Inst.Player.transform.position;
            if (id == 0)
            {
                // Each id also passes its own negative amount to AddGetHp (-1, -2 or -3).
                PlayerStatus.Current.knifeDamageAdd += knifeDamageAdd;
                PlayerStatus.Current.AddGetHp(-1);
            }else if (id == 1)
            {
                PlayerStatus.Current.moveSpeedMulti += moveSpeedMulti;
                PlayerStatus.Current.AddGetHp(-2);
            }else if (id == 2)
            {
                PlayerStatus.Current.criticalPercent += criticalPercent;
                PlayerStatus.Current.AddGetHp(-3);
            }
            // This runs after the stat is changed, so the reset sees the new value.
            PlayingManager.Inst.Player.ResetAbility();
            // The get effect is parented to the player, so it moves with the player.
            getEffect.Play(pos,Vector3.forward).transform.parent = PlayingManager.Inst.Player.transform;
            // When BonusGenerator spawns the chocolate, this callback is its OnSelect. A null
            // callback is skipped.
            callback?.Invoke();
        }


        /// <summary>
        /// Runs when the generator deactivates the chocolates, so an open bubble is finished along
        /// with them.
        /// </summary>
        private void OnDisable()
        {
            HideFukidashi();
        }
    }
}
