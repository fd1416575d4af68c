/*
 * A player event that broadcasts DifficultyChangeStart, opens the difficulty canvas and gives it
 * Finish to call when it closes.
 */
using UnityEngine;

namespace Alvimex
{
    public class DiffcultyChanger : PlayerEvent
    {
        [SerializeField] private DifficultyCanvas difficultyCanvas;

        protected override void ExecuteImpl()
        {
            base.ExecuteImpl();
            KdSubject.Trigger(new SystemEventData(SystemEventTypes.DifficultyChangeStart));
            difficultyCanvas.gameObject.SetActive(true);
            difficultyCanvas.Activate();
            difficultyCanvas.DeactivateAction = Finish;
        }
    }
}
