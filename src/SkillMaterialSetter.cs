/*
 * Defines serializable tables from skill id to per-slot materials (SlotMaterial is also used by
 * GunMaterialSetter) and applies the first matching skill's materials. Unlike the gun version, it
 * keeps overrides set earlier and looks up the SkeletonAnimation on each call.
 */
using System;
using Spine.Unity;
using UnityEngine;

namespace Alvimex {

    [Serializable]
    public class SkillMaterial {

        public SkillIds id;

        public SlotMaterial[] slotMaterial;

    }

    [Serializable]
    public class SlotMaterial {
        /// <summary>
        /// Slot name passed to SetSlotMaterial.
        /// </summary>
        public string slot;

        public Material material;
    }


    public class SkillMaterialSetter : MonoBehaviour {

        public SkillMaterial[] skillMaterials;

        public void Init(SkillIds id) {
            foreach(SkillMaterial sm in skillMaterials) {
                if (sm.id == id) {
                    Set(sm.slotMaterial);
                    break;
                }
            }
        }

        private void Set(SlotMaterial[] slotMaterials) {
            var skAnim = GetComponent<SkeletonAnimation>();
            foreach (SlotMaterial sm in slotMaterials) {
                skAnim.SetSlotMaterial(sm.slot, sm.material);
            }
        }

    }

}
