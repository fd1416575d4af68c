/*
 * Fills one gun entry on the results screen: it hides the entry for GunIds.None, otherwise shows
 * the upgrade star and ammo count, then poses a Spine skeleton on the gun's animation and sizes
 * the graphic to fit its mesh.
 */
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex
{
    public class ResultGun : MonoBehaviour
    {
        [SerializeField] private SkeletonGraphic skGraphic;
        [SerializeField] private LocalizeTextMeshPro ammoText;
        [SerializeField] private GameObject star;
        public void Set(GunIds id, int ammo, bool isUpgraded, bool isSmall)
        {
            if (id == GunIds.None)
            {
                skGraphic.gameObject.SetActive(false);
                ammoText.gameObject.SetActive(false);
                return;
            }
            star.SetActive(isUpgraded);
            ammoText.text = ammo.ToString();
            // An empty gun gets grey ammo text.
            if (ammo == 0)
            {
                ammoText.color = new Color(0.5f, 0.5f, 0.5f);
            }
            if (isSmall)
            {
                skGraphic.rectTransform.sizeDelta = new Vector2(140f, 52.5f);
            }
            var gunName = GunLoader.ToString(id);
            // The gun name from GunLoader doubles as the animation name. A time scale of 0 holds
            // the skeleton still instead of playing it.
            skGraphic.AnimationState.SetAnimation(0, gunName, true);
            skGraphic.SetAdditive(gunName);
            skGraphic.timeScale = 0f;
            skGraphic.SetRectByMeshBounds();
        }
    }
}
