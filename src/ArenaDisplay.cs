/*
 * Shows a panel describing one arena. Show looks up that arena's data, toggles the title,
 * explanation and image row to match it, sizes each image to a shared height and fills the text
 * from localized keys. Show sets the canvas group's alpha to zero, and Update then raises it every
 * frame by fadeSpeed scaled by frame time, so the panel fades in. Hide only deactivates the
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Alvimex
{
    public class ArenaDisplay : MonoBehaviour
    {
        [SerializeField]
        protected LocalizeTextMeshPro titleTextMeshPro;
        [SerializeField]
        protected LocalizeTextMeshPro explainTextMeshPro;
        [SerializeField]
        RectTransform imageParent;
        [SerializeField]
        Image[] images;
        [SerializeField]
        int imageHeight = 50;
        [SerializeField]
        int imageHeightBig = 100;
        [SerializeField]
        CanvasGroup canvasGroup;
        [SerializeField]
        float fadeSpeed;
        
        void Update()
        {
            canvasGroup.alpha += fadeSpeed * Time.deltaTime;
        }
        
        public void Show(ArenaIds arenaId)
        {
            gameObject.SetActive(true);

            canvasGroup.alpha = 0;

            ArenaData arenaData = ArenaDataLoader.Get(arenaId);

            titleTextMeshPro.gameObject.SetActive(arenaData.needTitle);

            explainTextMeshPro.gameObject.SetActive(arenaData.needExplain);

            imageParent.gameObject.SetActive(arenaData.sprites.Length != 0);
            // Image-only arenas use the taller row height, and the image widths below use the same
            // choice.
            imageParent.SetHeight(arenaData.IsImageOnly()?imageHeightBig:imageHeight);
            Sprite[] sprites = arenaData.sprites;

            if (Challenge.IsNoChoco())
            {
                if (arenaId == ArenaIds.GunLow || arenaId == ArenaIds.SkillLow)
                {
                    // Under the no-chocolate challenge these two arenas keep only their first
                    // sprite, since the range 0..1 yields a one-element array.
                    sprites = arenaData.sprites[0..1];
                }
            }

            for(int i= 0; i< images.Length; i++)
            {
                images[i].gameObject.SetActive(sprites.Length >i);

                if (sprites.Length > i)
                {
                    images[i].sprite = sprites[i];
                    var rect = sprites[i].rect;
                    // Keeps the sprite's aspect ratio. A 200×100 sprite at height 50 gets width
                    // 100.
                    images[i].GetComponent<RectTransform>().SetWidth(rect.width*(arenaData.IsImageOnly()?imageHeightBig:imageHeight) / rect.height);
                }
            }
            
            // An empty id is passed when the arena has no title.
            titleTextMeshPro.SetId(arenaData.needTitle?GetTitle(arenaId):"");
            titleTextMeshPro.SetScale();

            if (arenaData.needExplain)
            {
                SetExplain(arenaId);
                // Positive arenas get material 2, Negative arenas get material 3, and any other
                // type gets material 4.
                explainTextMeshPro.fontSharedMaterial = arenaData.negaPosiType == NegaPosiTypes.Positive ? LangManager.Inst.FontSet.bMaterials[2] : arenaData.negaPosiType == NegaPosiTypes.Negative ? LangManager.Inst.FontSet.bMaterials[3] : LangManager.Inst.FontSet.bMaterials[4];
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
        string GetTitle(ArenaIds id)
        {
            // Every id from Live through Love in enum order shares the single key "Arena_Normal".
            if (ArenaIds.Live <= id && id <= ArenaIds.Love)
            {
                return "Arena_Normal";
            }
            else
            {
                return "Arena_" + ArenaDataLoader.ToString(id);
            }
        }
        protected void SetExplain(ArenaIds id)
        {
            string keyId = "Arena_" + ArenaDataLoader.ToString(id) + "_Explain";

            string word = LangManager.Inst.GetWord(keyId);

            if (SingletonMonoBehaviour<ArenaController>.Exist())
            {
                // The "%s" placeholder is filled only when an ArenaController exists. The enum
                // value is used as the index into speedTimes.
                if (id == ArenaIds.SpeedBonusHp || id == ArenaIds.SpeedBonusMoney)
                {
                    word = word.Replace("%s", SingletonMonoBehaviour<ArenaController>.Inst.speedTimes[(int)id].ToString());
                }
            }

            explainTextMeshPro.text = word;
            // Forces a text rebuild so lineCount reflects the new text before sizing. For example,
            // 3 lines at font size 20 give a height of 72.
            explainTextMeshPro.ForceMeshUpdate();
            explainTextMeshPro.GetComponent<RectTransform>().SetHeight(explainTextMeshPro.textInfo.lineCount * explainTextMeshPro.fontSize * 1.2f);
        }
    }
}
