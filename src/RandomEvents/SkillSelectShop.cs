/*
 * Select shop that lists DropSkill items for the ids set in the inspector. When randomSkillCount
 * is positive, it instead lists that many freshly drawn ids. It plays spawnClip while building,
 * leaves a slot null when its id is None, and gives each created item prices[i] plus an optional
 * spawn effect.
 */
using UnityEngine;

namespace Alvimex.RandomEvents
{
    /// <summary>
    /// スキルを指定するショップ
    /// </summary>
    public class SkillSelectShop : SelectShop
    {
        [SerializeField] private DropSkill skillPrefab;
        [SerializeField] private SkillIds[] ids;
        [SerializeField] private int randomSkillCount;
        [SerializeField] private AudioClip spawnClip;
        [SerializeField] private Transform spawnEffect;

        protected override void MakeShopItems()
        {
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(spawnClip);

            if (randomSkillCount > 0)
            {
                // A positive count discards the inspector ids entirely.
                ids = new SkillIds[randomSkillCount];
                for (int i = 0; i < randomSkillCount; i++)
                {
                    ids[i] = SkillLoader.GetDropOrRandomEventSkillId();
                }
            }
            
            var someSkill = false;

            // prices must have at least as many entries as ids.
            items = new DropItem[ids.Length];

            for (int i = 0; i < ids.Length; i++)
            {
                if (ids[i] != SkillIds.None)
                {
                    someSkill = true;

                    items[i] = Instantiate(skillPrefab, transform);
                    var data = MakeShopData(prices[i]);

                    data.skillId = ids[i];
                    items[i].SetShopItem(data);

                    if (spawnEffect != null)
                    {
                        var instance = Instantiate(spawnEffect, items[i].transform);
                        // The effect is centred on its item.
                        instance.localPosition = Vector3.zero;
                    }
                }
            }

            // Example: if all three random draws return None, no skill items exist and a money box
            // worth 20 drops at the world origin.
            if (!someSkill)
            {
                var item = SingletonMonoBehaviour<DropItemSpawner>.Inst.DropTreasureBox(Vector3.zero, TreasureType.Money);
                item.SetMoney(20);
            }
        }
    }
}
