/*
 * On Start, if StageStatus reports isShopChanDead, every EmissionFlicker under this object,
 * inactive ones included, is disabled and set to 0.1.
 */
using UnityEngine;

namespace Alvimex
{
    public class ShopSign : MonoBehaviour
    {
        private void Start()
        {
            if (StageStatus.Current.isShopChanDead)
            {
                HideEmission();
            }
        }

        public void HideEmission()
        {
            foreach (EmissionFlicker e in GetComponentsInChildren<EmissionFlicker>(true))
            {
                e.enabled = false;
                e.SetColor(0.1f);
            }
        }
    }
}
