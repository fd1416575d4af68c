/*
 * Shows one ammo digit as a sprite and, when animated, rolls it down to the next digit using two
 * stacked images. Init stores the sprites and, with needAnim, clones the image and places the copy
 * one height above. Shot queues digits and sets the scroll speed. Update scrolls both images until
 * the visible one has moved a full height down, then swaps their roles. A value of -1 shows digit
 * 0 in ammoDisabledColor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex
{
  public class GunAmmoNum : MonoBehaviour
  {
    [SerializeField]
    private Image numImage;
    [SerializeField]
    private float minAnimSpeed;
    [SerializeField]
    private Color ammoDisabledColor;

    private Sprite[] numSprites;
    private Image[] images;
    private RectTransform[] rects;
    private int usingIndex;
    private bool isAnimate;
    private float height;
    private float animSpeed;
    /// <summary>
    /// Pending digits; it exists only after Init with needAnim true, which Shot relies on.
    /// </summary>
    private Queue<int> numQueue;

    /// <summary>
    /// 弾数アニメーションの初期化
    /// </summary>
    /// <param name="numSprites"></param>
    /// <param name="needAnim"></param>
    public void Init(Sprite[] numSprites, bool needAnim)
    {
      this.numSprites = numSprites;
      if (!needAnim)
      {
        return;
      }
      images = new Image[2];
      images[0] = numImage;
      images[1] = Instantiate(numImage, transform);
      foreach (var i in images)
      {
        i.maskable = true;
      }
      rects = new RectTransform[2];
      rects[0] = numImage.GetComponent<RectTransform>();
      height = rects[0].GetHeight();
      rects[1] = images[1].GetComponent<RectTransform>();
      rects[1].SetAnchoredPositionY(height);
      usingIndex = 0;
      numQueue = new Queue<int>(4);
    }

    /// <summary>
    /// 数字の更新
    /// </summary>
    /// <param name="n"></param>
    /// <param name="isDisabled">ammoDisabledColorで描画するかどうか</param>
    public void Set(int n, bool isDisabled)
    {
      // Without animation, images is null and the original image is updated directly.
      Set(images == null ? numImage : images[usingIndex], n, isDisabled);
    }

    public void Set(Image image, int n, bool isDisabled)
    {
      image.sprite = GetSprite(n);
      image.color = isDisabled ? ammoDisabledColor : Color.white;
    }

    public void Shot(int n, float shotCooldown)
    {
      // Speed covers one image height per cooldown but never drops below minAnimSpeed; for example
      // height 40 and cooldown 0.5 give 80 units per second.
      animSpeed = height / shotCooldown;
      if (animSpeed < minAnimSpeed)
      {
        animSpeed = minAnimSpeed;
      }
      numQueue.Enqueue(n);
    }

    private void Update()
    {
      if (!isAnimate && numQueue != null && numQueue.Count > 0)
      {
        int n = numQueue.Dequeue();
        // A digit whose sprite matches the visible one is discarded without animating.
        if (images[usingIndex].sprite != GetSprite(n))
        {
          // A value of -1 draws sprite 0 in the disabled colour.
          Set(images[NotUsingIndex()], n == -1 ? 0 : n, n == -1);
          images[NotUsingIndex()].sprite = GetSprite(n);
          isAnimate = true;
        }
      }

      if (isAnimate)
      {
        foreach (var r in rects)
        {
          // Uses unscaled time, so the roll continues when the time scale is zero.
          r.SetAnchoredPositionY(r.anchoredPosition.y - animSpeed * Time.unscaledDeltaTime);
        }

        if (rects[usingIndex].anchoredPosition.y <= -height)
        {
          // The outgoing image is parked one height above, ready to be the next incoming one, and
          // the incoming image snaps exactly to 0.
          rects[usingIndex].SetAnchoredPositionY(height);
          rects[NotUsingIndex()].SetAnchoredPositionY(0);
          usingIndex = NotUsingIndex();
          isAnimate = false;
        }
      }
    }

    private Sprite GetSprite(int n)
    {
      // -1 maps to the sprite at index 0.
      return numSprites[n == -1 ? 0 : n];
    }

    /// <summary>
    /// 引数に使われていないindex(usingIndexが0なら1、逆も同じ)
    /// </summary>
    /// <returns></returns>
    private int NotUsingIndex()
    {
      return Mathf.Abs(usingIndex - 1);
    }
  }
}
