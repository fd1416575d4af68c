/*
 * An owned gun instance with its own ammo and multipliers, reading its static data from GunLoader
 * by id. Base capacity is the table ammo scaled by ammoRate, and SetAmmo refills to that capacity
 * raised by the player's maxAmmoUpRate. OnEquip and OnUnEquip need to be called in pairs, because
 * the SpeedShotgun speed bonus of 0.3 is added by one and removed by the other.
 */
using UnityEngine;

namespace Alvimex
{
    [System.Serializable]
    public class OwnedGun
    {
        public GunIds id;
        public int ammo;
        public int defaultMaxAmmo;
        public bool isUpgraded;
        public GunData Data => GunLoader.GetGun(id);
        public float damageMulti = 1f;
        public float cooldownMulti = 1f;

        public OwnedGun(GunIds id, float ammoRate = 1f)
        {
            this.id = id;
            // Rounds up: table ammo 30 at rate 0.5 gives 15.
            defaultMaxAmmo = Utils.CeilToInt(Data.ammo * ammoRate);
            SetAmmo();
        }

        public void SetAmmo()
        {
            float ammoRate = 1f;
            ammoRate += PlayerStatus.Current.maxAmmoUpRate;
            // A base of 15 with maxAmmoUpRate 0.3 refills to ceil(19.5) = 20.
            ammo = Utils.CeilToInt(defaultMaxAmmo * ammoRate);
        }

        public void OnShot(int bulletNum)
        {
            // Keeps ammo within 0..999 whatever bulletNum is.
            ammo = Mathf.Clamp(ammo - bulletNum, 0, 999);
        }

        public void OnEquip(Player p)
        {
            if (id == GunIds.SpeedShotgun)
            {
                p.Movement.MovementSpeedMultiplier += 0.3f;
            }
        }

        public void OnUnEquip(Player p)
        {
            if (id == GunIds.SpeedShotgun)
            {
                p.Movement.MovementSpeedMultiplier -= 0.3f;
            }
        }

        public bool IsEmpty()
        {
            return ammo == 0;
        }

        public int GetBonusAmmo()
        {
            // Gives the ammo above base capacity, so 20 − 15 = 5. The result turns negative once
            // ammo falls below base.
            return ammo - defaultMaxAmmo;
        }
    }
}
