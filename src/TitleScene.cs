using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// Root of the Title scene: starts the title and opens the save slot menu.
    /// </summary>
    public class TitleScene : SceneRoot
    {
        [SerializeField] private SaveSlotCanvas saveSlotCanvasPrefab;

        protected override void OnLoad()
        {
            base.OnLoad();
            KdSubject.Trigger(new SystemEventData(SystemEventTypes.TitleStart));
            Instantiate(saveSlotCanvasPrefab, transform).Activate();
        }
    }
}
