/*
 * Shows one health gauge per boss enemy under a localized name label, and fades the canvas in when
 * it wakes and out after a boss-end event. Init builds the gauges and picks the name key from the
 * first enemy's Boss component. OnTrigger only flips fadeDir; Update applies it each frame and
 * deactivates the object once alpha is exactly zero while fading out. The listener is registered
 * while the component is enabled.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex
{
  public class BossHpCanvas : MonoBehaviour, IObserver<SystemEventData>
  {
    [SerializeField]
    private LocalizeTextMeshPro nameText;
    [SerializeField]
    private Transform gaugeParent;
    [SerializeField]
    private BossHpGauge gaugePrefab;
    private CanvasGroup canvasGroup;
    /// <summary>
    /// Fade direction for Update: 1 fades in, -1 fades out.
    /// </summary>
    private int fadeDir;

    protected void Awake()
    {
      canvasGroup = GetComponent<CanvasGroup>();
      canvasGroup.alpha = 0;
      fadeDir = 1;
    }

    protected void Update()
    {
      // Alpha moves one unit per second in fadeDir's direction, so a full fade takes one second.
      canvasGroup.alpha += fadeDir * Time.deltaTime;
      if (canvasGroup.alpha == 0 && fadeDir == -1)
      {
        gameObject.SetActive(false);
      }
    }

    public void Init(List<Enemy> enemies)
    {
      if (enemies.Count == 0)
      {
        return;
      }

      for (int i = 0; i < enemies.Count; i++)
      {
        var gauge = Instantiate(gaugePrefab, gaugeParent);
        // The two-gauge layout is used only when there are exactly two enemies; one enemy, or
        // three or more, keep the full-width layout.
        gauge.Init(enemies[i], enemies.Count == 2, i);
      }

      if (enemies[0].TryGetComponent(out Boss boss))
      {
        // ボス名設定
        var key = "Boss";
        // The key is built as "Boss" + BossId + optional "Adv" + "_Name"; for example BossId "1"
        // with IsStrong gives "Boss1Adv_Name".
        key += boss.BossId;
        if (boss.IsStrong) key += "Adv";
        key += "_Name";
        nameText.SetId(key);

        if (boss.BossId == "0" && boss.IsStrong) // 高難易度ボスチャン
        {
          // Appends a sprite tag and the stage's shopchanPayMoney value to the name text.
          nameText.text += " <sprite=0>" + StageStatus.Current.shopchanPayMoney; // コイン掛け金表示
        }
      }
      else
      {
        // Enemies without a Boss component all share the "MidBoss" name key.
        nameText.SetId("MidBoss"); // ミッドボス
      }
    }

    public void OnTrigger(SystemEventData eventData)
    {
      // ゲージを非表示にする
      if (eventData.eventType == SystemEventTypes.BossEnd || eventData.eventType == SystemEventTypes.MidBossEnd)
      {
        // Only starts the fade-out; Update deactivates the object when alpha reaches zero.
        fadeDir = -1;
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
