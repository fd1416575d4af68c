/*
 * Builds one DebugClearSet row for each of difficulties 0–2 and lets one challenge flag be toggled
 * at a time. Each label's colour shows whether its bit is set in the saved challenge mask.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex
{
    public class General2DebugMenu : MonoBehaviour
    {
        [SerializeField] DebugClearSet clearSetPrefab;
        [SerializeField] Transform clearSetParent;

        [SerializeField] Text[] challanges;

        void Awake()
        {
            for (int d = 0; d < 3; d++)
            {
                DebugClearSet clearSet = Instantiate(clearSetPrefab, clearSetParent);
                clearSet.Init((Difficulty)d);
            }

            SetChallengeColor();
        }

        public void SetChallenge(int n)
        {
            // Index n maps to bit n; for example, n = 2 gives flag value 4.
            var c = (Challenges)(1 << n);
            // Toggling a set flag clears the whole mask; otherwise the mask is replaced by that
            // single flag, so at most one challenge stays set.
            if (SaveManager.Inst.Game.challenge.HasFlag(c))
            {
                SaveManager.Inst.Game.challenge = 0;
            }
            else
            {
                SaveManager.Inst.Game.challenge = c;
            }

            SetChallengeColor();
        }

        void SetChallengeColor()
        {
            for(int i = 0; i < challanges.Length; i ++)
            {
                // Label i reflects bit i, the same mapping SetChallenge uses.
                Challenges c = (Challenges)(1 << i);
                if (SaveManager.Inst.Game.challenge.HasFlag(c))
                {
                    challanges[i].color = Color.red;
                } else
                {
                    challanges[i].color = Color.black;
                }
            }
        }
    }
}
