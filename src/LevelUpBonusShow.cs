namespace Alvimex
{
    /// <summary>
    /// Event that the player get LP
    /// </summary>
    public class LevelUpBonusShow : PlayerEvent
    {
        protected override void ExecuteImpl()
        {
            base.ExecuteImpl();

            // BONUS LP MESSAGE
            if (GameManager.Inst.IsHard())
            {
                // for hard, LP can not get

                // to stop to start event
                TimeManager.Inst.TogglePause(true);

                UISE.Confirm();
                var setting = DialogSetting.GetOKDialogSetting();
                setting.explain = LangManager.Inst.GetWord("LevelUpDisabled");
                setting.action = _ =>
                {
                    TimeManager.Inst.TogglePause(false);
                    // Finish is called only from the dialog's OK action, so the event stays open
                    // until it is closed.
                    Finish();
                };
                Dialog.Show(setting);
            }
            else
            {
                // showing
                KdSubject.Trigger(new SystemEventData(SystemEventTypes.LevelUpStart));
                var bonus = GUIManager.Inst.ShowLevelUp(false);
                // On normal difficulty the event finishes when the level up panel closes.
                bonus.DeactivateAction = Finish;
            }
        }
    }
}
