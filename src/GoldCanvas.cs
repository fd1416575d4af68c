/*
 * Animates the displayed money toward PlayerStatus.Current.Money one unit at a time, with a
 * floating plus or minus number showing the remaining difference. Update notices a change and
 * waits calcSumDuration before starting ShowPlusAnimation. The coroutine holds the difference on
 * screen for calcShowDelay, then steps tmpGold every numberChangeDuration, plays a pitched sound
 * while money decreases, and resets the state through EndAnimation. tmpGold is the displayed value
 * shared by Update, the coroutine and GetDiff.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
  public class GoldCanvas : MonoBehaviour
  {
    [SerializeField]
    private SpriteNumber current;
    [SerializeField]
    private SpriteNumber plus;
    [SerializeField]
    private SpriteNumber minus;
    [SerializeField]
    private float numberChangeDuration;
    [SerializeField]
    private float calcShowDelay;
    [SerializeField]
    private float calcSumDuration = 0.25f;
    [SerializeField]
    private float signMargin = 10;

    [SerializeField]
    [HeaderAttribute("Sound")]
    private AudioClip minusMoneyClip;
    [SerializeField]
    private float pitchRandom;
    [SerializeField]
    private float playInterval;

    /// <summary>
    /// The money value currently shown, which lags behind the real value during an animation.
    /// </summary>
    private int tmpGold;
    private float animTime;
    private bool needAnim;
    /// <summary>
    /// Non-null while the animation runs, which stops Update from starting a second one.
    /// </summary>
    private Coroutine coroutine;

    private void Start()
    {
      tmpGold = PlayerStatus.Current.Money;
      RefreshCurrentGold(tmpGold);
    }

    private void Update()
    {
      if (PlayerStatus.Current == null)
      {
        return;
      }

      // For example money going from 100 to 130 sets needAnim, and the animation starts
      // calcSumDuration seconds later.
      if (!needAnim && tmpGold != PlayerStatus.Current.Money) // お金アニメーションの開始を知る
      {
        needAnim = true;
        animTime = Time.time + calcSumDuration;
      }
      else if (needAnim && coroutine == null && animTime <= Time.time) // 増減アニメーションの開始
      {
        coroutine = StartCoroutine(ShowPlusAnimation());
      }
    }

    private void RefreshCurrentGold(int gold)
    {
      current.Refresh(gold);
    }

    private void RefreshAddGold(SpriteNumber numbers, int addGold)
    {
      numbers.Refresh(addGold);
      // 現在値から増減アニメーションがでる位置を決定
      numbers.SetX(Utils.Get3Digit(tmpGold) * numbers.width + signMargin + 111);
    }

    /// <summary>
    /// -999~999
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowPlusAnimation()
    {
      int diff = GetDiff();
      // A difference of zero picks the minus number.
      var numbers = diff > 0 ? plus : minus;

      numbers.gameObject.SetActive(true);
      RefreshAddGold(numbers, diff);
      numbers.FadeIn();
      float tmpTime = 0;

      // 表示の遅延
      while (tmpTime <= calcShowDelay)
      {
        tmpTime += Time.deltaTime;
        // Changes in money during the delay update the shown difference.
        if (diff != GetDiff())
        {
          diff = GetDiff();
          RefreshAddGold(numbers, diff);
        }
        yield return null;
        // Waits while the time scale is zero, so neither the delay nor the counting advances.
        while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0())
        {
          yield return null;
        }
      }

      tmpTime = 0;
      float playTmpTime = 0;

      // 増減アニメーション
      while (PlayerStatus.Current.Money != tmpGold)
      {
        // At most one unit per frame and per numberChangeDuration; for example a difference of 30
        // with 0.05 seconds takes at least 1.5 seconds.
        if (tmpTime >= numberChangeDuration)
        {
          if (PlayerStatus.Current.Money > tmpGold)
          {
            tmpGold++;
          }
          else
          {
            tmpGold--;
          }
          diff = GetDiff();
          RefreshCurrentGold(tmpGold);
          RefreshAddGold(numbers, diff);
          tmpTime = 0;
        }
        // 減少するアニメ(増加は効果音なし)
        if (diff < 0)
        {
          // A negative difference means the real money is below the shown value.
          if (playTmpTime >= playInterval)
          {
            float pitch = 1 + Random.Range(-pitchRandom, pitchRandom);
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(minusMoneyClip, 0.5f, pitch);
            playTmpTime = 0;
          }
          playTmpTime += Time.deltaTime;
        }
        yield return null;
        while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0())
        {
          yield return null;
        }
        tmpTime += Time.deltaTime;
      }

      numbers.FadeOut();
      // Clears needAnim and coroutine, so Update can start a new cycle if money changed again.
      EndAnimation();
    }

    /// <summary>
    /// 増減差分を取得
    /// </summary>
    /// <returns></returns>
    private int GetDiff()
    {
      return PlayerStatus.Current.Money - tmpGold;
    }

    /// <summary>
    /// アニメーションが終わったら、いろいろリセットする
    /// </summary>
    private void EndAnimation()
    {
      needAnim = false;
      coroutine = null;
    }
  }
}
