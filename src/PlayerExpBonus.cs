/*
 * Applies bonuses from the saved level and does nothing in hard mode. Thresholds stack, so level n
 * grants every bonus at or below n. InstantHp, ShopDiscount, DamagePercent, MaxHp and
 * maxAmmoUpRate grow again on each call, while knifeDamageAdd and revivableHp are set outright.
 */
using UnityEngine;

namespace Alvimex
{ 
    // プレイヤーのEXPボーナス制御
    public static class PlayerExpBonus
    {
        public static void GetBonus()
        {
            if(SingletonMonoBehaviour<GameManager>.Inst.IsHard())
            {
                return;
            }

            PlayerStatus playerStatus = PlayerStatus.Current;

            int level = SaveManager.Inst.Game.GetLevel();
            if (level >= 1)
            {
                PlayerStatus.Current.InstantHp += 1;
            }
            if (level >= 2 && PlayerStatus.Current.EquipedGun.id == GunIds.Handgun)
            {
                // At level 8 or above with the handgun equipped, this and the level-8 branch add
                // 100 ammo together.
                PlayerStatus.Current.EquipedGun.ammo += 50;
            }
            if (level >= 3)
            {
                PlayerStatus.Current.knifeDamageAdd = 5;
            }
            if (level >= 4)
            {
                playerStatus.GainMoney(20);
            }

            if (level >= 5)
            {
                StageStatus.Current.expBonusHpPlusBossTreasure = true;
            }

            if (level >= 6)
            {
                PlayerStatus.Current.ShopDiscount += 20;
            }
            if (level >= 7)
            {
                playerStatus.MaxHp += 1;
                playerStatus.HpFullRecovery();
            }
            if (level >= 8)
            {
                playerStatus.maxAmmoUpRate += 0.2f;
                if (PlayerStatus.Current.EquipedGun.id == GunIds.Handgun)
                {
                    PlayerStatus.Current.EquipedGun.ammo += 50;
                }
                else
                {
                    // Other guns get SetAmmo after the max-ammo rate rises.
                    playerStatus.EquipedGun.SetAmmo();
                }
            }
            if (level >= 9 && !SingletonMonoBehaviour<GameManager>.Inst.IsHome())
            {
                // Not granted at home.
                playerStatus.revivableHp = 3;
            }
            if (level >= 10)
            {
                playerStatus.DamagePercent += 20;
            }
        }
    } 
}
