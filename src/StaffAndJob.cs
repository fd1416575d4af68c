/*
 * Lays out one credits block made of a job title and its staff names, and sets its own height so
 * the caller can stack blocks.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex
{
    public class StaffAndJob : MonoBehaviour
    {
        [SerializeField] private int gridCol = 2;
        [SerializeField] private TextMeshProUGUI job;
        [SerializeField] private TextMeshProUGUI staff;
        [SerializeField] private float testerFontSize = 36f;
        [SerializeField] private GridLayoutGroup grid;

        public void SetText(string jobText, string[] staffTexts)
        {
            job.text = jobText;
            // More than five names are spread over a grid of gridCol columns, each name in its own
            // text copy at testerFontSize.
            if (staffTexts.Length > 5)
            {
                for (int i = 0; i < staffTexts.Length; i++)
                {
                    var instance = Instantiate(staff, grid.transform);
                    instance.text = staffTexts[i];
                    instance.fontSize = testerFontSize;
                }

                // Each cell is the grid width divided by the column count. The height is 68 plus
                // 80 per row, e.g. 7 names in 2 columns gives 4 rows and a height of 388.
                grid.cellSize = new Vector2(grid.GetComponent<RectTransform>().GetWidth() / gridCol, grid.cellSize.y);
                GetComponent<RectTransform>().SetHeight(68 + (80 * Mathf.CeilToInt(
                                                                 (float)staffTexts.Length / gridCol)));
            }
            else
            {
                for (int i = 0; i < staffTexts.Length; i++)
                {
                    // Up to five names are joined with newlines into the existing staff text.
                    staff.text += staffTexts[i];
                    if (i != staffTexts.Length - 1)
                    {
                        staff.text += "\n";
                    }
                }

                // For 3 names this gives 68 + 120 + 119 = 307.
                GetComponent<RectTransform>().SetHeight(68 + (40 * staffTexts.Length) + ((40 * staffTexts.Length) - 1));
            }
        }

        public float GetHeight()
        {
            return GetComponent<RectTransform>().GetHeight();
        }
    }
}
