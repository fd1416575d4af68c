using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// Root of the Title scene: starts the title and its menu, whose start button opens the save
    /// slot menu (opened at once as well) and whose option button raises OptionStart, which shows
    /// the options here as GUIManager does on a stage.
    /// </summary>
    public class TitleScene : SceneRoot, IObserver<SystemEventData>
    {
        [SerializeField] private SaveSlotCanvas saveSlotCanvasPrefab;
        [SerializeField] private SelectableMenu titleMenu;
        [SerializeField] private KdButton startButton;
        [SerializeField] private KdButton optionButton;

        private SaveSlotCanvas saveSlotCanvas;
        private OptionCanvas optionCanvas;

        protected override void Awake()
        {
            base.Awake();
            startButton.onClick.AddListener(OpenSaveSlots);
            optionButton.onClick.AddListener(() => KdSubject.Trigger(new SystemEventData(SystemEventTypes.OptionStart)));
        }

        protected override void OnLoad()
        {
            base.OnLoad();
            KdSubject.Trigger(new SystemEventData(SystemEventTypes.TitleStart));
            // Shown only now: its texts take the font set the common assets load.
            titleMenu.gameObject.SetActive(true);
            titleMenu.Activate();
            OpenSaveSlots();
        }

        /// <summary>
        /// The menu is made once and reopened; cancelling it hands the focus back to the start
        /// button through the menu stack.
        /// </summary>
        private void OpenSaveSlots()
        {
            if (saveSlotCanvas == null)
                saveSlotCanvas = Instantiate(saveSlotCanvasPrefab, transform);
            saveSlotCanvas.gameObject.SetActive(true);
            saveSlotCanvas.Activate();
        }

        public void OnTrigger(SystemEventData eventData)
        {
            if (eventData.eventType != SystemEventTypes.OptionStart)
                return;
            // As GUIManager.ShowOption: the common asset is created on first use, then reused.
            if (optionCanvas == null)
                optionCanvas = Instantiate(AssetManager.Get<GameObject>("OptionCanvas").GetComponent<OptionCanvas>(), transform);
            optionCanvas.gameObject.SetActive(true);
            optionCanvas.Activate();
        }

        private void OnEnable()
        {
            KdSubject.AddListener<SystemEventData>(this);
        }

        private void OnDisable()
        {
            KdSubject.RemoveListener<SystemEventData>(this);
        }
    }
}
