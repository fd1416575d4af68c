/*
 * Holds the gun table loaded from the GunScriptableObject asset and deals guns out of a per-run
 * random queue. The static constructor indexes every entry by id. ResetRandom builds the queue by
 * weighted lottery, skipping event guns and guns already in the player's history, and the draw
 * methods need it to have run first. GetRandomGunId, GetByRare, GetShopItems and
 * GetBetAllMoneyGuns all take the guns they return out of that shared queue.
 * GetGunListIdsOrderByRare lists the whole table for display instead.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// Holds per-gun settings authored in the asset. The rare value indexes the price table and
    /// also drives drop weights, shop bands and bet pairs.
    /// </summary>
    [System.Serializable]
    public class GunData
    {
        public GunIds id;
        public AudioClip shotClip;
        public Transform muzzleFlashPrefab;
        public bool isAutoShot;
        public GunTrigger gunTrigger;
        public ShakeType shake;
        public bool isEvent;
        public Color muzzleFlashColor;
        public int rare;
        public int damage;
        public int ammo;
        public int hitForce;
        public int speed;
        public float cooldown;

        /// <summary>
        /// Reads the rarity's entry in the price table, so rare must be a valid index into
        /// Consts.gunRarePrices.
        /// </summary>
        public int Price => Consts.gunRarePrices[rare];
        /// <summary>
        /// Halves rare with integer division, so rare 7 gives 3.
        /// </summary>
        public int Rare5 => rare / 2;
    }

    public static class GunLoader
    {
        private static Dictionary<int, GunData> guns;
        private static List<GunIds> randomGunIds;
        private static Dictionary<int, string> gunStrs;

        /// <summary>
        /// Runs once, on first use of the class. A duplicated id in the asset overwrites the
        /// earlier entry rather than throwing, because the indexer is used instead of Add.
        /// </summary>
        static GunLoader()
        {
            GunScriptableObject gsObj = AssetManager.Get<GunScriptableObject>("GunScriptableObject");
            guns = new Dictionary<int, GunData>(gsObj.gunData.Length);
            gunStrs = new Dictionary<int, string>(gsObj.gunData.Length);
            foreach (var gun in gsObj.gunData)
            {
                guns[(int)gun.id] = gun;
                gunStrs[(int)gun.id] = gun.id.ToString();
            }
        }

        /// <summary>
        /// Rebuilds randomGunIds, the only place it is assigned. The draw methods below read its
        /// Count, so they need this to have run first.
        /// </summary>
        public static void ResetRandom()
        {
            GunData[] gunData = AssetManager.Get<GunScriptableObject>("GunScriptableObject").gunData;
            var weights = new int[gunData.Length];
            int totalWeight = 0;
            for (int i = 0; i < weights.Length; i++)
            {
                GunData gun = gunData[i];
                if (gun.isEvent)
                {
                    weights[i] = 0;
                }
                else
                {
                    bool hadUsed = PlayerStatus.Current.ContainsGunHistory(gun.id);
                    if (hadUsed)
                    {
                        weights[i] = 0;
                    }
                    else
                    {
                        // Rarer guns weigh less: rarity 0 gets maxRare + 1 and rarity maxRare gets
                        // 1.
                        int weight = Consts.maxRare - gun.rare + 1;
                        weights[i] = weight;
                    }
                }
                totalWeight += weights[i];
            }

            // The order of the drawn indexes becomes the queue order that later draws walk
            // through.
            List<int> indexes = Utils.Lottery(weights, totalWeight, gunData.Length);
            randomGunIds = new List<GunIds>(indexes.Count);

            // In the knife-only challenge the queue is left empty, so every draw returns None.
            if (Challenge.IsKnifeOnly())
            {
                return;
            }

            for (int i = 0; i < indexes.Count; i++)
            {
                randomGunIds.Add(gunData[indexes[i]].id);
            }
        }

        /// <summary>
        /// Returns GunIds.None when the queue is empty.
        /// </summary>
        public static GunIds GetRandomGunId(DropType dropType = DropType.Stage)
        {
            if (randomGunIds.Count > 0)
            {
                return randomGunIds.PopFirst();
            }

            return GunIds.None;
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an id the asset does not contain.
        /// </summary>
        public static GunData GetGun(GunIds id)
        {
            return guns[(int)id];
        }

        public static string ToString(GunIds id)
        {
            return gunStrs[(int)id];
        }

        /// <summary>
        /// Only RocketLauncher gets a separate UI animation name, with the _UI suffix.
        /// </summary>
        public static string ToStringGunUIAnim(GunIds id)
        {
            if (id == GunIds.RocketLauncher)
            {
                return ToString(id) + "_UI";
            }
            return ToString(id);
        }

        /// <summary>
        /// Fills three shop slots, each trying the rarity bands in a rotated order. Slot 0 tries
        /// 0–3, then 4–6, then 6–9. Slot 1 starts at 4–6 and slot 2 starts at 6–9. A slot stays
        /// None only if no band has a queued gun left.
        /// </summary>
        public static GunIds[] GetShopItems()
        {
            var q = new GunIds[3];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    int rule = (i + j) % 3;

                    if (rule == 0)
                    {
                        q[i] = GetByRare(0, 3);
                    }
                    else if (rule == 1)
                    {
                        q[i] = GetByRare(4, 6);
                    }
                    else
                    {
                        // Rarity 6 falls in both this band and the 4–6 band.
                        q[i] = GetByRare(6, 9);
                    }

                    if (q[i] != GunIds.None)
                    {
                        break;
                    }
                }
            }
            return q;
        }
        
        /// <summary>
        /// Removes and returns the first queued gun whose rarity lies within min..max, both ends
        /// included. It keeps the order of the rest, or returns None.
        /// </summary>
        public static GunIds GetByRare(int min, int max)
        {
            for (int i = 0; i < randomGunIds.Count; i++)
            {
                GunIds id = randomGunIds[i];
                if (guns[(int)id].rare >= min && guns[(int)id].rare <= max)
                {
                    randomGunIds.RemoveAt(i);
                    return id;
                }
            }
            return GunIds.None;
        }

        /// <summary>
        /// Takes up to max guns from the queue, highest rarity pairs first. rMax steps down by 2
        /// from maxRare and collects rarities rMax and rMax − 1. With maxRare 9, the pairs are 9–8,
        /// then 7–6, and so on down to 1–0.
        /// </summary>
        public static GunIds[] GetBetAllMoneyGuns(int max)
        {
            var gunIds = new List<GunIds>(max);
            for (int rMax = Consts.maxRare; rMax >= 0; rMax -= 2)
            {
                for (int i = 0; i < randomGunIds.Count; i++)
                {
                    GunIds id = randomGunIds[i];
                    GunData gun = GetGun(id);
                    if (gun.rare == rMax || gun.rare == rMax - 1)
                    {
                        randomGunIds.RemoveAt(i);
                        // Steps back so the element shifted into slot i by RemoveAt is not
                        // skipped.
                        i--;
                        gunIds.Add(id);
                        if (gunIds.Count == max)
                        {
                            return gunIds.ToArray();
                        }
                    }
                }
            }
            return gunIds.ToArray();
        }

        /// <summary>
        /// Lists every gun in the asset, sorted by rarity with event guns keyed as rarity 1. Ties
        /// are broken by numeric id, and the queue is left untouched.
        /// </summary>
        public static GunIds[] GetGunListIdsOrderByRare()
        {
            var gs = AssetManager.Get<GunScriptableObject>("GunScriptableObject");
            var gunIdsMixedEvent = new GunIds[gs.gunData.Length];
            for (int i = 0; i < gs.gunData.Length; i++)
            {
                gunIdsMixedEvent[i] = gs.gunData[i].id;
            }
            var gunIds = gunIdsMixedEvent.OrderBy(id => guns[(int)id].isEvent ? 1 : guns[(int)id].rare).ThenBy(id => (int)id).ToArray();
            return gunIds;
        }
    }
}
