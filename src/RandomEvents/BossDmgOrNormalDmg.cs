/*
 * A shop event in which each purchase also plays a drink sequence on the player. Movement and
 * input stop, two sounds play, a green or red effect is attached to the player, and input comes
 * back after the last wait. After the host dies, OnDead points every remaining item at this OnBuy,
 * so pickups skip the base purchase but still play the sequence.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Alvimex.RandomEvents
{
	public class BossDmgOrNormalDmg : SkillSelectShop
	{
        [SerializeField]
        AudioClip drinkClip;
        [SerializeField]
        AudioClip buffClip;
        [SerializeField]
        Transform greenEffect;
        [SerializeField]
        Transform redEffect;
        [SerializeField]
        float drinkDelay;
        [SerializeField]
        float drinkDuration;
        [SerializeField]
        float buffStartDelay;

        public override void OnBuy(ShopData item)
        {
            if (!isDead)
                base.OnBuy(item);
            // The green effect is used only for NormalEnemyDamageUp; every other skill gets red.
            StartCoroutine(Drink(item.skillId == SkillIds.NormalEnemyDamageUp));
        }

        IEnumerator Drink(bool isGreen)
        {
            Player p = PlayingManager.Inst.Player;
            p.Movement.StopMovementNoInertia();
            p.Character.animParam.drink = true;
            InputManager.Inst.DisablePlayerInput();
            yield return new WaitForSeconds(drinkDelay);
            SoundManager.Inst.PlaySEForce(drinkClip);
            yield return new WaitForSeconds(buffStartDelay);
            SoundManager.Inst.PlaySEForce(buffClip);
            if (isGreen)
            {
                Instantiate(greenEffect, p.transform.position, Quaternion.identity, p.transform);
            }
            else
            {
                Instantiate(redEffect, p.transform.position, Quaternion.identity, p.transform);
            }
            // Input stays off for drinkDelay + buffStartDelay + drinkDuration, e.g. 0.5 + 0.3 +
            // 1.0 = 1.8 s.
            yield return new WaitForSeconds(drinkDuration);
            InputManager.Inst.EnablePlayerInput();
        }

        protected override void OnDead()
        {
            base.OnDead();
            foreach (var item in items)
            {
                if(item != null)
                    item.ShopItem.onBuy = OnBuy;
            }
        }
    }
}
