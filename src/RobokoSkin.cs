/*
 * Builds composite Spine skins by id and caches them in a static dictionary shared by every
 * instance. An odd id adds the Blue parts and an even id the Red parts. Ids up to 2 add the Lv1
 * parts. Higher ids add the Normal and Lv23 parts, and ids of 5 or more also add Lv3. Start
 * applies the skin for its own id unless the id is Debug.
 */
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
    public class RobokoSkin : MonoBehaviour
    {
        public static Dictionary<int, Spine.Skin> Skins { get; private set; } = new Dictionary<int, Spine.Skin>();

        public RobokoSkinIds id;
        [SerializeField] private SkeletonAnimation skAnim;

        private void Start()
        {
            if (id == RobokoSkinIds.Debug) return;

            skAnim.SetSkinAndApply(GetSkin(id));
        }

        public Spine.Skin GetSkin(RobokoSkinIds id)
        {
            if (Skins.ContainsKey((int)id))
            {
                return Skins[(int)id];
            }
            else
            {
                // Example: id 6 is even, so it is Red, and it combines Red, Normal, NormalRed,
                // Lv23Red, Lv3 and Lv3Red.
                var skin = new Spine.Skin("roboko" + ((int)id).ToString());
                var data = skAnim.skeleton.Data;

                var color = (int)id % 2 == 1 ? "Blue" : "Red";
                skin.AddSkin(data.FindSkin(color));

                if ((int)id <= 2)
                {
                    skin.AddSkin(data.FindSkin("Lv1"));
                    skin.AddSkin(data.FindSkin("Lv1" + color));
                }
                else
                {
                    skin.AddSkin(data.FindSkin("Normal"));
                    skin.AddSkin(data.FindSkin("Normal" + color));
                    skin.AddSkin(data.FindSkin("Lv23" + color));
                    if ((int)id >= 5)
                    {
                        skin.AddSkin(data.FindSkin("Lv3"));
                        skin.AddSkin(data.FindSkin("Lv3" + color));
                    }
                }

                // The cached skin is built from the skeleton data of whichever instance first asks
                // for that id.
                Skins.Add((int)id, skin);
                return skin;

            }
        }
    }
}
