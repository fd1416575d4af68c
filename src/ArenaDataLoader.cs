using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// Display data for each arena, made on first use and kept.
    /// Rewards show only their images; stat changes and bonus conditions have a title and an
    /// explanation; rooms have a title.
    /// </summary>
    public static class ArenaDataLoader
    {
        private static readonly Dictionary<ArenaIds, ArenaData> datas = new Dictionary<ArenaIds, ArenaData>();
        private static readonly Dictionary<ArenaIds, string> names = new Dictionary<ArenaIds, string>();

        public static ArenaData Get(ArenaIds id)
        {
            if (!datas.TryGetValue(id, out var data))
            {
                data = Make(id);
                datas[id] = data;
            }

            return data;
        }

        /// <summary>
        /// The enum name, cached so the text keys ("Arena_" + name) do not allocate each time.
        /// </summary>
        public static string ToString(ArenaIds id)
        {
            if (!names.TryGetValue(id, out var name))
            {
                name = id.ToString();
                names[id] = name;
            }

            return name;
        }

        private static ArenaData Make(ArenaIds id)
        {
            var data = new ArenaData();
            switch (id)
            {
                case ArenaIds.None:
                case ArenaIds.Boss:
                    break;
                case ArenaIds.Normal:
                case ArenaIds.Shop:
                case ArenaIds.RandomEvent:
                    data.needTitle = true;
                    break;
                case ArenaIds.Skill:
                case ArenaIds.Gun:
                    data.needTitle = true;
                    data.sprites = Images(id);
                    break;
                case ArenaIds.Hp1:
                case ArenaIds.Hp2:
                case ArenaIds.Money10:
                case ArenaIds.Money20:
                case ArenaIds.Money30:
                case ArenaIds.SkillHigh:
                case ArenaIds.GunHigh:
                    data.sprites = Images(id);
                    break;
                case ArenaIds.SkillLow:
                case ArenaIds.GunLow:
                    // The item, then the HP chocolate that comes with it (Hp1's image), which
                    // ArenaDisplay leaves off under the NoChoco challenge.
                    data.sprites = Images(id, ArenaIds.Hp1);
                    break;
                case ArenaIds.GunUp:
                case ArenaIds.KnifeUp:
                case ArenaIds.MoveUp:
                case ArenaIds.DashUp:
                case ArenaIds.NoDamageBonusHp:
                case ArenaIds.NoDamageBonusMoney:
                case ArenaIds.SpeedBonusHp:
                case ArenaIds.SpeedBonusMoney:
                    data.needTitle = true;
                    data.needExplain = true;
                    data.negaPosiType = NegaPosiTypes.Positive;
                    break;
                default:
                    // The rest are the negative modifiers.
                    data.needTitle = true;
                    data.needExplain = true;
                    data.negaPosiType = NegaPosiTypes.Negative;
                    break;
            }

            return data;
        }

        /// <summary>
        /// The arenas' images are art, loaded by key ("ArenaImage_" + name) through AssetManager;
        /// reading a load's asset before it is done waits for it.
        /// </summary>
        private static Sprite[] Images(params ArenaIds[] ids)
        {
            var sprites = new Sprite[ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                string key = "ArenaImage_" + ToString(ids[i]);
                AssetManager.Load<Sprite>(key);
                sprites[i] = AssetManager.Get<Sprite>(key);
            }

            return sprites;
        }
    }
}
