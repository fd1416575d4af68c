/*
 * Opens a skill or gun list canvas when the event runs, and ends the event when the canvas
 * deactivates, destroying it.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Alvimex
{
    public class VRUseItemChanger : PlayerEvent
    {
        [SerializeField] SkillGunListCanvas vrUseItemCanvasPrefab;
        [SerializeField] bool isSkill;
        [SerializeField] GameObject arrow;

        SkillGunListCanvas canvas;

        void Start()
        {
            if (arrow == null)
            {
                return;
            }
            // The arrow hint shows only after a VR battle has been played and until this event has
            // been used once.
            arrow.SetActive(SaveManager.Inst.Game.hasPlayedVRBattle && !SaveManager.Inst.Game.hasCheckVRUse);
        }

        protected override void ExecuteImpl()
        {
            base.ExecuteImpl();
            SaveManager.Inst.Game.hasCheckVRUse = true;

            if (arrow != null)
            {
                arrow.SetActive(false);
            }

            // The static modes are set before the canvas is created and activated.
            SkillGunListCanvas.IsSkillMode = isSkill;
            SkillGunListCanvas.IsOwnSkillMode = false;
            canvas = Instantiate(vrUseItemCanvasPrefab, transform);
            canvas.gameObject.SetActive(true);
            canvas.Activate();
            // Closing the canvas calls Finish, which destroys it and clears the reference.
            canvas.DeactivateAction = Finish;
            KdSubject.Trigger(new SystemEventData(SystemEventTypes.VRUseItemChangeStart));
        }

        protected override void Finish()
        {
            base.Finish();
            Destroy(canvas.gameObject);
            canvas = null;
        }
    }
}
