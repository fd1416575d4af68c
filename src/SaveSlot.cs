/*
 * Draws one save slot from SaveManager's game data at the given index: the slot number, and either
 * play time and play count or an "Empty" label. Below that goes one boss icon per beaten stage.
 */
using UnityEngine;

namespace Alvimex
{
    public class SaveSlot : MonoBehaviour
    {
        [SerializeField] private LocalizeTextMeshPro numberText;
        [SerializeField] private LocalizeTextMeshPro emptyText;
        [SerializeField] private LocalizeTextMeshPro playTimeText;
        [SerializeField] private LocalizeTextMeshPro playCountText;
        [SerializeField] private SaveSlotIcon bossIconPrefab;
        [SerializeField] private Sprite[] bossIcons;
        [SerializeField] private Transform iconContent;
        public void Set(int index)
        {
            var data = SaveManager.Inst.data.games[index];
            if (data.saveCreated)
            {
                numberText.text = (index + 1).ToString();
                // PlayTime is multiplied by 1000 and truncated to int before formatting, e.g.
                // 12.3456 becomes 12345.
                playTimeText.text = LangManager.Inst.GetWord("PlayTime") + " " + Utils.ToTotalPlayTimeString((int)(data.PlayTime*1000));
                playCountText.text = LangManager.Inst.GetWord("PlayCount") + " " + data.PlayCount;
            }
            else
            {
                playTimeText.gameObject.SetActive(false);
                playCountText.gameObject.SetActive(false);
                emptyText.SetId("Empty");
                numberText.text = (index + 1).ToString();
            }

            // Old icons are cleared first, so calling Set again for the same slot does not stack
            // duplicates.
            iconContent.DestroyChildren();
            // The bound is inclusive, so stages 0 through Consts.maxStage are checked and
            // bossIcons needs an entry for every beaten index.
            for (var i = 0; i <= Consts.maxStage; i++)
            {
                if (data.bossPlayData.IsBeatBoss(i))
                {
                    // The second argument alternates by stage index: -7 for even stages, 7 for
                    // odd.
                    Instantiate(bossIconPrefab, iconContent).Set(bossIcons[i], i % 2 == 0 ? -7 : 7);
                }
            }
        }
    }
}
