/*
 * Presents a choice of three bonus chocolates. On start it shows an intro message and spawns one
 * chocolate per id, each wired to OnSelect. Picking any chocolate shows the closing message and
 * deactivates all three, including the chosen one.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Alvimex
{
    public class BonusGenerator : MonoBehaviour
    {
        [SerializeField] Spine.Unity.SkeletonAnimation skAnim;
        [SerializeField] BonusChoco chocoPrefab;
        [SerializeField] FukidashiPoint fukidashiPoint;
        private void Start()
        {
            fukidashiPoint.ShowParallel("M_BonusChoco");
            for (int i = 0; i < 3; i++)
            {
                var choco = Instantiate(chocoPrefab, transform);
                // Local x is -4, 0 and 4 for i = 0, 1 and 2.
                choco.transform.localPosition = new Vector3(-4 + i * 4, 0, -4);
                choco.Init(i, OnSelect);
                chocos[i] = choco;
            }
        }

        public void OnSelect()
        {
            fukidashiPoint.ShowParallel("M_BonusChoco_End", Consts.fukidashiDuration);
            foreach (var choco in chocos)
            {
                choco.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Filled in Start. The field initializer has already run by then, so the array exists.
        /// </summary>
        BonusChoco[] chocos = new BonusChoco[3];
    }
}
