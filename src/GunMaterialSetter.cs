/*
 * Maps gun ids to per-slot material overrides and applies the first matching entry to this
 * object's SkeletonAnimation.
 */
using System;
using Spine.Unity;
using Spine.Unity.Examples;
using UnityEngine;

namespace Alvimex {

    [Serializable]
    public class GunMaterial {

        public GunIds id;

        public SlotMaterial[] slotMaterial;

    }

    public class GunMaterialSetter : MonoBehaviour {

        public GunMaterial[] gunMaterials;
        private SkeletonAnimation skAnim;

        /// <summary>
        /// If no entry matches, nothing changes; if several match, only the first applies.
        /// </summary>
        public void Init(GunIds id) {
            foreach (GunMaterial gm in gunMaterials) {
                if (gm.id == id) {
                    Set(gm.slotMaterial);
                    break;
                }
            }
        }

        private void Set(SlotMaterial[] slotMaterials) {
            if (skAnim == null) {
                skAnim = GetComponent<SkeletonAnimation>();
            }
            // Existing overrides are removed first so slots set for a previous gun do not persist.
            skAnim.CustomSlotMaterials.Clear();
            foreach(SlotMaterial sm in slotMaterials) {
                skAnim.SetSlotMaterial(sm.slot, sm.material);
            }
        }

    }

}
