/*
 * Asset types holding the skill settings list and each skill's flags, values, rarity and optional
 * fixed price.
 */
using UnityEngine;

namespace Alvimex
{
    public class SkillScriptableObject : ScriptableObject
    {
        public SkillSetting[] settings;
    }

    [System.Serializable]
    public class SkillSetting
    {
        public SkillIds id;
        public float fVal1;
        public float fVal2;
        public bool eventOnly;
        public bool withoutShop;
        public bool shopOnly;
        public bool gunSkill;
        public bool chocoSKill;
        public bool dashSkill;

        [HideInInspector]
        public int rare;
        public int price = -1;

        /// <summary>
        /// -1 means no fixed price, so the price comes from the rarity table, e.g. rare 3 reads
        /// gearRarePrices[3].
        /// </summary>
        public int Price { get { return (price != -1) ? price : Consts.gearRarePrices[rare]; } }
        /// <summary>
        /// Halves by integer division, e.g. rare 7 gives 3.
        /// </summary>
        public int Rare5 { get { return rare / 2; } }
    }
}
