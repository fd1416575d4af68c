/*
 * Keeps the skill settings by id and a pool of drawn skill ids. ResetRandom builds the pool by a
 * weighted lottery over eligible skills, favoring lower rarity. The drop, shop, rarity and bet
 * methods take ids from the pool and remove each id they return. The pool is null until
 * ResetRandom runs.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alvimex
{
    public static class SkillLoader
    {
        static Dictionary<int, SkillSetting> settings;
        static Dictionary<int, string> skillStrs;
        static List<SkillIds> randomSkillIds;

        static SkillLoader()
        {
            var settingsObj = AssetManager.Get<SkillScriptableObject>("SkillScriptableObject");
            settings = new Dictionary<int, SkillSetting>(settingsObj.settings.Length);
            skillStrs = new Dictionary<int, string>(settingsObj.settings.Length);
            foreach (var setting in settingsObj.settings)
            {
                // Keyed by the int value of the id; a repeated id keeps the later setting.
                settings[(int)setting.id] = setting;
                skillStrs[(int)setting.id] = setting.id.ToString();
            }
        }

        public static void ResetRandom()
        {
            var array = AssetManager.Get<SkillScriptableObject>("SkillScriptableObject").settings;
            var weightTable = new int[array.Length];
            int total = 0;
            for (int i = 0; i < weightTable.Length; i++)
            {
                var setting = array[i];
                if (!CanAddRandom(setting))
                {
                    weightTable[i] = 0;
                }
                else
                {
                    // Lower rarity weighs more, e.g. with maxRare 9, rare 0 weighs 10 and rare 9
                    // weighs 1; ineligible skills weigh 0.
                    int w = Consts.maxRare - setting.rare + 1;
                    weightTable[i] = w;
                }
                total += weightTable[i];
            }
            // Result entries are indices into array, and the getters scan the pool in this order.
            var result = Utils.Lottery(weightTable, total, array.Length);
            randomSkillIds = new List<SkillIds>(result.Count);
            // 当たったインデックスを記録
            for (int i = 0; i < result.Count; i++)
                randomSkillIds.Add(array[result[i]].id);
        }

        static bool CanAddRandom(SkillSetting setting)
        {
            if (PlayerStatus.Current.HasSkill(setting.id))
                return false;
            if (setting.eventOnly)
                return false;
            // Revive is withheld outside hard mode once the save level reaches 9.
            if (setting.id == SkillIds.Revive && !GameManager.Inst.IsHard() && SaveManager.Inst.Game.GetLevel() >= 9)
                return false;
            if (Challenge.IsNoChoco() && setting.chocoSKill)
                return false;
            if (Challenge.IsKnifeOnly() && setting.gunSkill)
                return false;
            if (Challenge.IsDashDisabled() && setting.dashSkill)
                return false;
            return SkillImpl.IsProgressOk(setting);
        }

        public static SkillIds GetDropOrRandomEventSkillId(DropType dropType = DropType.Stage)
        {
            // Scans in pool order, returns the first droppable id and removes it; returns None
            // when nothing qualifies.
            for (int i = 0; i < randomSkillIds.Count; i++)
            {
                if (SkillImpl.IsDroppable(PlayerStatus.Current, settings[(int)randomSkillIds[i]], dropType))
                {
                    // 拾って終わり
                    var id = randomSkillIds[i];
                    randomSkillIds.RemoveAt(i);
                    return id;
                }
            }
            return SkillIds.None;
        }

        public static SkillSetting GetSkillSetting(SkillIds id)
        {
            return settings[(int)id];
        }

        public static string ToString(SkillIds id)
        {
            return skillStrs[(int)id];
        }

        public static int GetRemainSkillCount()
        {
            return randomSkillIds.Count;
        }

        public static SkillIds[] GetShopItems()
        {
            SkillIds[] shopItems = new SkillIds[3];

            // Each slot starts at its own rarity band and rotates on failure: slot 0 tries bands
            // 0, 1, 2, slot 1 tries 1, 2, 0, and slot 2 tries 2, 0, 1. A slot that finds nothing
            // in any band stays None.
            for (int try_i = 0; try_i < 3; try_i++)
            {
                for (int sell_i = 0; sell_i < 3; sell_i++)
                {
                    var i = (try_i + sell_i) % 3;
                    switch (i)
                    {
                        case 0:
                            shopItems[try_i] = GetByRare(min: 0, max: 3, isShop: true);
                            break;
                        case 1:
                            shopItems[try_i] = GetByRare(min: 4, max: 6, isShop: true);
                            break;
                        case 2:
                            // The second and third bands both include rarity 6.
                            shopItems[try_i] = GetByRare(min: 6, max: 9, isShop: true);
                            break;
                    }
                    if (shopItems[try_i] != SkillIds.None) break;
                }
            }
            return shopItems;
        }

        public static SkillIds GetByRare(int min, int max, bool isShop = false)
        {
            // Takes the first pool id with rarity in [min, max] inclusive, skipping HpFullRecovery
            // and the shop or drop exclusions, and removes it.
            for (int i = 0; i < randomSkillIds.Count; i++)
            {
                var id = randomSkillIds[i];
                if (id == SkillIds.HpFullRecovery) continue;  //買う余地がある時に抽選できなかったら困る
                var rare = settings[(int)id].rare;
                if (rare < min || rare > max) continue;
                if (isShop && settings[(int)id].withoutShop) continue;  //ショップに出ないスキルは除外
                if (!isShop && settings[(int)id].shopOnly) continue;  //ドロップはショップ限定スキルを除外
                randomSkillIds.RemoveAt(i);
                return id;
            }
            return SkillIds.None;
        }

        public static SkillIds[] GetBetAllMoneySkills(int max)
        {
            var ret = new List<SkillIds>(max);
            // Walks rarity pairs from the top down, e.g. maxRare 9 gives 9/8, 7/6, ... 1/0. It
            // takes every pool id in a pair before moving to the next, and stops once max ids are
            // taken.
            for (int rare = Consts.maxRare; rare >= 0; rare -= 2)
            {
                for (int randI = 0; randI < randomSkillIds.Count; randI++)
                {
                    var randomSkillId = randomSkillIds[randI];
                    if (SkillLoader.GetSkillSetting(randomSkillId).rare == rare || SkillLoader.GetSkillSetting(randomSkillId).rare == rare - 1)
                    {
                        randomSkillIds.RemoveAt(randI);
                        // Steps back after RemoveAt so the next id, now at this index, is not
                        // skipped.
                        randI--;
                        ret.Add(randomSkillId);
                        if (ret.Count == max)
                            return ret.ToArray();
                    }
                }
            }
            return ret.ToArray();
        }

        public static SkillIds[] GetSkillListIdsOrderByRare()
        {
            var assets = AssetManager.Get<SkillScriptableObject>("SkillScriptableObject");
            var allIds = new SkillIds[assets.settings.Length];
            for (int i = 0; i < assets.settings.Length; i++)
            {
                allIds[i] = assets.settings[i].id;
            }
            // Event-only skills sort as if they had rarity 1, and ties are broken by numeric id.
            return allIds.OrderBy(id => settings[(int)id].eventOnly ? 1 : settings[(int)id].rare).ThenBy(id => (int)id).ToArray();
        }
    }
}
