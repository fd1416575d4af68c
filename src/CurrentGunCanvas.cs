/*
 * Displays the player's current gun using two GunUI slots that swap with a slide-and-fade when the
 * gun changes. ChangeGun events set ownedGun. The first change, or one with dir 0, shows the gun
 * at once; other changes are queued, up to three, and played one at a time by GunChangeAnimUpdate.
 * Each Update also refreshes the ammo display while no swap runs, and mirrors the gun's
 * AbilityPermitted flag onto both slots' lock objects. gunUI tracks the slot that is shown or
 * coming in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Alvimex
{
  public class CurrentGunCanvas : MonoBehaviour, IObserver<PlayerEventData>
  {
    [SerializeField]
    private GunUI gunUI;
    [SerializeField]
    private float animDuration;
    [SerializeField]
    private float offsetY;

    private Canvas canvas;
    /// <summary>
    /// Two slots; usingIndex names the visible one and NotUsingIndex the other.
    /// </summary>
    private GunUI[] gunUIs = new GunUI[2];
    private OwnedGun ownedGun;
    private int ammo = -99;
    private Vector2 defaultPos;
    private int usingIndex;
    private int animDir;
    private float height;
    private float tmpTime;
    private bool isAnimating;
    /// <summary>
    /// Capacity matches the limit of three pending changes in OnTrigger.
    /// </summary>
    private Queue<GunChangeEvent> queue = new Queue<GunChangeEvent>(3);
    /// <summary>
    /// AbilityPermitted from the previous frame, so lock objects are toggled only when the flag
    /// changes.
    /// </summary>
    private bool tmpGunPermitted = true;

    private void Awake()
    {
      canvas = GetComponent<Canvas>();

      gunUIs[0] = gunUI;
      gunUIs[1] = Instantiate(gunUI, transform);
      var rt = gunUI.GetComponent<RectTransform>();
      height = rt.GetHeight();
      defaultPos = rt.anchoredPosition;

      // Needs PlayingManager and its player to exist at Awake.
      SingletonMonoBehaviour<PlayingManager>.Inst.Player.Gun.OnShot = OnShot;
    }

    private void Update()
    {
      if (PlayerStatus.Current == null)
      {
        return;
      }
      Refresh();
      CheckGunAbilityPermitted();
      GunChangeAnimUpdate();
    }

    /// <summary>
    /// 銃の能力解放状態のチェック
    /// </summary>
    private void CheckGunAbilityPermitted()
    {
      if (tmpGunPermitted && !SingletonMonoBehaviour<PlayingManager>.Inst.Player.Gun.AbilityPermitted)
      {
        foreach (var g in gunUIs)
        {
          g.locked.SetActive(true);
        }
      }
      else if (!tmpGunPermitted && SingletonMonoBehaviour<PlayingManager>.Inst.Player.Gun.AbilityPermitted)
      {
        foreach (var g in gunUIs)
        {
          g.locked.SetActive(false);
        }
      }
      tmpGunPermitted = SingletonMonoBehaviour<PlayingManager>.Inst.Player.Gun.AbilityPermitted;
    }

    /// <summary>
    /// 銃UIを表示非表示にする
    /// </summary>
    /// <param name="toggle"></param>
    private void ToggleVisible(bool toggle)
    {
      canvas.enabled = toggle;
    }

    /// <summary>
    /// 銃情報のリフレッシュ
    /// </summary>
    private void Refresh()
    {
      if (ownedGun == null)
      {
        return;
      }

      // Ammo is not refreshed during a swap; the new slot refreshes its ammo when the swap
      // finishes.
      if (isAnimating)
      {
        return;
      }

      if (ammo != ownedGun.ammo)
      {
        ammo = ownedGun.ammo;
        gunUI.RefreshAmmo(true);
      }
    }

    /// <summary>
    /// 銃変更アニメーション処理
    /// </summary>
    private void GunChangeAnimUpdate()
    {
      if (!isAnimating && queue.Count > 0)
      {
        var e = queue.Dequeue();
        // The incoming slot is initialised with ownedGun, which holds the latest gun received, not
        // the dequeued event's gun.
        gunUIs[NotUsingIndex()].Init(ownedGun);
        gunUI = gunUIs[NotUsingIndex()];
        tmpTime = 0;
        animDir = e.dir;
        isAnimating = true;
      }

      if (isAnimating)
      {
        // On the last frame r can pass 1; Vector2.Lerp and Mathf.Lerp clamp it, so positions end
        // exactly at their targets.
        float r = tmpTime / animDuration;
        // With animDir 1 the outgoing slot slides down by height + offsetY while the incoming one
        // drops in from the same distance above; animDir -1 reverses both.
        gunUIs[usingIndex].Rt.anchoredPosition = Vector2.Lerp(defaultPos, defaultPos + animDir * Vector2.down * (height + offsetY), r);
        gunUIs[usingIndex].CanvasGroup.alpha = Mathf.Lerp(1, 0, r);
        gunUIs[NotUsingIndex()].Rt.anchoredPosition = Vector2.Lerp(defaultPos + animDir * Vector2.up * (height + offsetY), defaultPos, r);
        gunUIs[NotUsingIndex()].CanvasGroup.alpha = Mathf.Lerp(0, 1, r);
        if (tmpTime >= animDuration)
        {
          usingIndex = NotUsingIndex();
          isAnimating = false;
          gunUI.RefreshAmmo(false);
        }
      }

      // tmpTime is reset when a swap starts, so advancing it while idle has no effect.
      tmpTime += Time.deltaTime;
    }

    public void OnTrigger(PlayerEventData eventData)
    {
      if (eventData.eventType == PlayerEventTypes.ChangeGun)
      {
        // Null data hides the canvas and clears the gun, so the next change is handled as the
        // first.
        if (eventData.data == null)
        {
          ToggleVisible(false);
          ownedGun = null;
          return;
        }
        bool isFirst = ownedGun == null;
        var e = (GunChangeEvent)eventData.data;
        ownedGun = e.ownedGun;
        ToggleVisible(true);
        ammo = ownedGun.ammo;

        // Immediate switch without animation, always into slot 0.
        if (isFirst || e.dir == 0)
        {
          usingIndex = 0;
          gunUI = gunUIs[usingIndex];
          gunUI.Init(ownedGun);
          gunUI.Rt.anchoredPosition = defaultPos;
          gunUI.CanvasGroup.alpha = 1;
          gunUIs[1].CanvasGroup.alpha = 0;
        }
        else if (queue.Count < 3)
        {
          queue.Enqueue(e);
        }
      }
      else if (eventData.eventType == PlayerEventTypes.UpgradeGun)
      {
        gunUI.UpgradeAnim();
      }
    }

    /// <summary>
    /// 発射アニメーションの再生
    /// </summary>
    public void OnShot()
    {
      // Restarts the fire animation from time 0 unless a swap is running.
      if (!isAnimating)
      {
        gunUI.Track.TimeScale = 1f;
        gunUI.Track.TrackTime = 0;
      }
    }

    /// <summary>
    /// 引数に使われていないindex(usingIndexが0なら1、逆も同じ)
    /// </summary>
    /// <returns></returns>
    private int NotUsingIndex()
    {
      // 0 gives 1, and 1 gives 0.
      return Mathf.Abs(usingIndex - 1);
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
