/*
 * Draws one boss health bar for SmoothGaugeBase, reading current and max HP from the target enemy.
 * For each rate it scales the bar horizontally and moves the end marker to the bar's filled edge,
 * hiding the marker at zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex
{
  public class BossHpGauge : SmoothGaugeBase
  {
    [SerializeField]
    private RectTransform all;
    [SerializeField]
    private RectTransform gauge;
    [SerializeField]
    private float gauge2Width = 190;
    [SerializeField]
    private RectTransform gaugeEnd;

    private Enemy target;
    /// <summary>
    /// Full bar width, used to place gaugeEnd.
    /// </summary>
    private float width;

    public void Init(Enemy enemy, bool isTwoGauges, int index)
    {
      target = enemy;
      width = isTwoGauges ? gauge2Width : gauge.GetWidth();
      if (isTwoGauges)
      {
        all.SetWidth(gauge2Width);
        // In the two-gauge layout, index 0 sits 105 units left of centre and any other index sits
        // 105 units right.
        all.SetAnchoredPositionX(index == 0 ? -105 : 105);
      }
      // Starts both values at the current HP, so the gauge opens at its real level.
      currentValue = toValue = GetCurrent();
      Refresh();
    }

    protected override float GetCurrent()
    {
      if (target == null)
      {
        // With no target both current and max read as 0.
        return 0;
      }
      return target.Hp;
    }

    protected override float GetMax()
    {
      if (target == null)
      {
        return 0;
      }
      return target.maxHp;
    }

    protected override void Refresh(float rate)
    {
      gauge.SetLocalScaleX(rate);
      // Moves the marker left by the empty part of the bar; for example width 190 and rate 0.25
      // give x = -142.5.
      gaugeEnd.SetAnchoredPositionX(-width * (1 - rate));
      if (rate == 0)
      {
        // Once hidden at zero, nothing in this class turns the marker back on.
        gaugeEnd.gameObject.SetActive(false);
      }
    }
  }
}
