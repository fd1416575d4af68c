/*
 * Keeps the HUD heart row in sync with PlayerStatus by polling each unpaused frame. Normal hearts
 * are created or deactivated when max HP changes and animated in or out as HP moves. Instant-HP
 * hearts are appended as needed. A revivable heart is spawned whenever the revivable count changes
 * to a new non-zero value other than the home value. Cached previous values (the tmp fields) drive
 * every step, so only differences trigger work.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex
{
    public class HpCanvas : MonoBehaviour
    {
        [SerializeField] HpHeart heartPrefab = default;
        [SerializeField] RevivableHeart revivePrefab = default;
        [SerializeField] Transform content = default;
        [SerializeField] RectTransform pinchGlow = default;

        [SerializeField] float pinchGlowDuration = default;
        [SerializeField] float pinchGlowScale = default;
        /// <summary>
        /// Starts at 0, so the first Update always builds hearts for the full max HP.
        /// </summary>
        protected int tmpMax;
        protected int tmpCurrent = -1;
        protected int tmpInstantHp;
        protected int tmpRevivale;
        protected List<HpHeart> hearts;
        protected List<HpHeart> instantHearts = new List<HpHeart>(3);
        private bool isInitial = true;

        protected void Awake()
        {
            hearts = new List<HpHeart>(PlayerStatus.Current.MaxHp);
            // Seeded with current HP so the first frame does not replay show animations.
            tmpCurrent = PlayerStatus.Current.Hp;
        }

        protected virtual void Update()
        {
            if (PlayerStatus.Current == null || SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0())
                return;

            CheckHp();
            CheckInstant();
            CheckRevivable();
        }

        private void CheckHp()
        {
            PlayerStatus player = PlayerStatus.Current;
            int max = player.MaxHp;
            int current = player.Hp;

            if (tmpMax != max)
            {
                tmpMax = max;

                for (int i = 0; i < hearts.Count && i < max; i++)
                {
                    hearts[i].gameObject.SetActive(true);
                }

                if (hearts.Count > max)
                {
                    for (int i = max; i < hearts.Count; i++)
                    {
                        hearts[i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    // New hearts are inserted right after the last existing one, keeping them
                    // ahead of later siblings such as instant hearts.
                    int sib = hearts.Count > 0 ? hearts.Last().transform.GetSiblingIndex() + 1 : 0;

                    for (int i = hearts.Count; i < max; i++)
                    {
                        HpHeart h = Instantiate(heartPrefab, content);
                        h.transform.SetSiblingIndex(sib++);
                        // Hearts above current HP start empty at scale 0.
                        if (i >= player.Hp)
                            h.SetScale(0);
                        hearts.Add(h);
                    }
                }
            }

            if(tmpCurrent != current)
            {
                ShowHide(tmpCurrent, current, hearts);
                tmpCurrent = current;

                if(current == 1)
                    StartCoroutine(PinchGlow());
            }
        }

        private void CheckInstant()
        {
            int num = PlayerStatus.Current.InstantHp;
            if (tmpInstantHp == num) return;

            // Instant hearts are only ever added; surplus ones are hidden through ShowHide and,
            // once empty, deactivate themselves.
            for (int i = instantHearts.Count; i < num; i++)
            {
                HpHeart h = Instantiate(heartPrefab, content);
                h.SetInstant();
                instantHearts.Add(h);
            }

            if (!isInitial) ShowHide(tmpInstantHp, num, instantHearts);
            tmpInstantHp = num;
            isInitial = false;
        }

        private void CheckRevivable()
        {
            if (PlayerStatus.Current.revivableHp == Consts.homeRevivableHp || tmpRevivale == PlayerStatus.Current.revivableHp)
                return;

            tmpRevivale = PlayerStatus.Current.revivableHp;
            // A change to zero is recorded without spawning anything.
            if (tmpRevivale == 0) return;

            RevivableHeart r = Instantiate(revivePrefab, content);
            // The revivable heart goes first in the row.
            r.transform.SetSiblingIndex(0);
        }

        /// <summary>
        /// Animates only the hearts between the two counts. Example: pre 5, current 3 hides indices
        /// 4 and 3; pre 3, current 5 shows 3 and 4. Equal counts fall into the hide branch, whose
        /// loop runs zero times.
        /// </summary>
        private void ShowHide(int pre, int current, List<HpHeart> hearts)
        {
            if (current - pre > 0)
            {
                for (int i = pre; i < current; i++)
                {
                    hearts[i].Show();
                }
            }
            else
            {
                for (int i = pre - 1; i >= current; i--)
                {
                    hearts[i].Hide();
                }
            }
        }

        private IEnumerator PinchGlow()
        {
            // Example with MaxHp 3: width = 3 * 42 + 2 * 8 = 142, so the glow is 182 wide and
            // centred at x = 40 + 20 + 71 = 131.
            int width = PlayerStatus.Current.MaxHp * (38 + 4) + (PlayerStatus.Current.MaxHp - 1) * 8;
            pinchGlow.SetWidth(width + 2 * 20);
            pinchGlow.SetAnchoredPositionX(2 * 20 + 20 + width / 2);
            Image img = pinchGlow.GetComponent<Image>();

            // Two pulses, each growing from normal scale to pinchGlowScale while the red alpha
            // eases from 1 to 0.
            for (int i = 0; i < 2; i++)
            {
                float tmpTime = 0;
                while(tmpTime < pinchGlowDuration)
                {
                    tmpTime += Time.deltaTime;
                    float n = tmpTime / pinchGlowDuration;
                    pinchGlow.localScale = Easings.Ease(Vector3.one, Vector3.one * pinchGlowScale,n, Ease.OutCubic);
                    float num = Easings.Ease(1, 0, n, Ease.OutCubic);
                    img.color = new Color(1, 0, 0, num);
                    yield return null;

                    while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0())
                        yield return null;
                }
            }
        }
    }
}
