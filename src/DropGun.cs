/*
 * Sets up a gun pickup. Init takes a gun id and hides the item for GunIds.None; otherwise it
 * freezes the gun's Spine animation and re-centres the art by its skeleton bounds. Hitting the
 * item shows the gun's name and explanation. Consuming it gives the gun to the player at AmmoRate
 * and despawns the item.
 */
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// 銃アイテム.
    /// </summary>
    public class DropGun : DropItem
    {
        /// <summary>
        /// Passed to GainGun on consume; it stays 1.0 unless a caller sets it.
        /// </summary>
        public float AmmoRate { get; set; } = 1.0f;

        string explain;
        public GunIds Id { get; private set; }

        public void Init(GunIds id)
        {
            if (id == GunIds.None)
            {
                gameObject.SetActive(false);
                return;
            }
            this.Id = id;
            needInteract = true;
            explain =GunLoader.ToString(id) + "_Explain";
            // A time scale of 0 holds the gun's pose. The forced update and mesh rebuild make the
            // bounds read below current in this same frame.
            skAnimation.AnimationState.SetAnimation(0, GunLoader.ToString(id), false).TimeScale = 0;
            skAnimation.Update(Time.deltaTime);
            skAnimation.LateUpdateMesh();
            float[] temp = new float[8];
            float x, y, width, height;
            skAnimation.skeleton.GetBounds(out x, out y, out width, out height, ref temp);
            float sc = skAnimation.transform.localScale.x;
            // Offsets by minus the bounds' centre x: for x = -1 and width 4 the offset is -1. It
            // then moves along the local up axis by -y times the scale, bringing the bottom of the
            // art to the original position.
            skAnimation.transform.AddPositionX(-(x * 2 + width) / 2);
            skAnimation.transform.position += skAnimation.transform.up* -y * sc;
            skAnimation.GetComponent<GunMaterialSetter>().Init(id);
            // Shop items get no item effect; other items get one chosen by the gun's Rare5 flag.
            if(!IsShopItem()) SetItemEffect(GunLoader.GetGun(id).Rare5);
        }
        public override void OnHit()
        {
            base.OnHit();
            fukidashiPoint.ShowItem(GunLoader.ToString(Id), explain, GunLoader.GetGun(Id).Rare5);
        }

        public override void SetShopItem(ShopData shopItem)
        {
            base.SetShopItem(shopItem);
            Init(shopItem.gunId);
        }

        protected override void Consume()
        {
            getEffect.Play(SingletonMonoBehaviour<PlayingManager>.Inst.Player.transform.position, Vector3.forward);
            PlayerStatus.Current.GainGun(this.Id,AmmoRate);
            Despawn();
        }
    }
}
