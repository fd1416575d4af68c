/*
 * Shows a looping up/down animation and the count of the enemy increase or reduce modifier,
 * shifted vertically according to luckUpCount. It deactivates itself in Awake when stageProgress
 * is 4 or more. It fades out when a battle room starts. One frame after the room ends, it either
 * destroys itself if the count is zero or fades back in with refreshed text.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

namespace Alvimex
{
  public class EnemyIncDecCanvas : MonoBehaviour, IObserver<SystemEventData>
  {
    [SerializeField]
    private SkeletonGraphic skGraphic;
    [SerializeField]
    private float timeScale = 1;
    [SerializeField]
    private LocalizeTextMeshPro countText;
    [SerializeField]
    private RectTransform rectTransform;
    [SerializeField]
    private float[] yOffsets;

    private CanvasGroup canvasGroup;
    /// <summary>
    /// -1 matches no real index, so the first SetYPos always applies a position.
    /// </summary>
    private int yOffsetIndex = -1;

    private void Awake()
    {
      if (StageStatus.Current.stageProgress >= 4)
      {
        gameObject.SetActive(false);
        // Returns before canvasGroup is assigned.
        return;
      }
      SetYPos();
      SetAnim();
      RefreshText();
      canvasGroup = GetComponent<CanvasGroup>();
    }

    private void SetAnim()
    {
      // "Up" when enemyIncreaseCount is positive, otherwise "Down", looping on track 0.
      skGraphic.AnimationState.SetAnimation(0, StageStatus.Current.enemyIncreaseCount > 0 ? "Up" : "Down", true).TimeScale = timeScale;
    }

    private void Update()
    {
      // ヘルプテキストが表示されているなら、位置を調整する
      SetYPos();
    }

    private void SetYPos()
    {
      // Index 1 while luckUpCount is positive, so yOffsets needs at least two entries.
      int index = StageStatus.Current.luckUpCount > 0 ? 1 : 0;
      if (yOffsetIndex == index)
      {
        return;
      }
      yOffsetIndex = index;
      rectTransform.SetAnchoredPositionY(yOffsets[yOffsetIndex]);
    }

    private void RefreshText()
    {
      // Replaces "%s" in the localized word with the count.
      countText.text = LangManager.Inst.GetWord("LuckyUpCount").Replace("%s", GetCount().ToString());
    }

    private int GetCount()
    {
      // Shows whichever of the increase and reduce counts is larger; for example 0 and 2 give 2.
      return Mathf.Max(StageStatus.Current.enemyIncreaseCount, StageStatus.Current.enemyReduceCount);
    }

    public virtual void OnTrigger(SystemEventData eventData)
    {
      if (eventData.eventType == SystemEventTypes.BattleRoomStart) // 一時的に非表示にする
      {
        // SetLink ties the tween to this gameObject, so destroying it also kills the tween.
        canvasGroup.DOFade(0, 0.2f).SetLink(gameObject);
      }
      else if (eventData.eventType == SystemEventTypes.BattleRoomEnd)
      {
        // The count is read one frame after BattleRoomEnd, not at the event itself.
        this.InvokeDelayFrame(1, () =>
        {
          if (GetCount() == 0) // もう出なくなるたので消す
          {
            Destroy(gameObject);
            return;
          }
          canvasGroup.DOFade(1, 0.2f).SetLink(gameObject);
          RefreshText();
        });
      }
    }

    protected virtual void OnEnable()
    {
      KdSubject.AddListener(this);
    }

    protected virtual void OnDisable()
    {
      KdSubject.RemoveListener(this);
    }
  }
}
