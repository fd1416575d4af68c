/*
 * Runtime holder for one dungeon entrance setup. It instantiates the dungeon's shop sign, random
 * event sign and two copies of the item sign, then starts them hidden. It plays the door sounds
 * while opening or closing every entrance it was given, and GetItemSign hands out an item sign
 * copy.
 */
using MonsterLove.StateMachine;
using UnityEngine;

namespace Alvimex
{
    public class EntranceAsset
    {
        public SignStand shopSign;
        public SignStand randomEventSign;
        public Transform itemSign;
        public Transform[] itemSigns = new Transform[2];
        
        public AudioClip openClip;
        public AudioClip closeClip;

        public Entrance[] entrances;
        
        public EntranceAsset(DungeonScriptableObject dungeonAsset, Entrance[] entrances)
        {
            if (dungeonAsset != null)
            {
                if (dungeonAsset.shopSign != null)
                {
                    shopSign = Object.Instantiate(dungeonAsset.shopSign);
                }
                if (dungeonAsset.randomEventSign != null)
                {
                    randomEventSign = Object.Instantiate(dungeonAsset.randomEventSign);
                }
                if (dungeonAsset.itemSign != null)
                {
                    itemSigns[0] = Object.Instantiate(dungeonAsset.itemSign);
                }
                if (dungeonAsset.itemSign != null)
                {
                    itemSigns[1] = Object.Instantiate(dungeonAsset.itemSign);
                }
                // Signs are hidden only when a dungeon asset was supplied; the door clips and
                // entrances are set either way.
                Deactivate();
            }

            var effects = AssetManager.GetEffects();
            openClip = effects.doorOpenClip;
            closeClip = effects.doorCloseClip;
            this.entrances = entrances;
        }

        public Transform GetItemSign()
        {
            // Returns the first copy while it is hidden; once it is active, the second copy is
            // returned whatever its own state.
            if (!itemSigns[0].gameObject.activeSelf)
            {
                return itemSigns[0];
            }

            return itemSigns[1];
        }

        public void Deactivate()
        {
            // The shop sign serves as the marker that signs were created. The other three are then
            // deactivated with no null checks, so they must exist whenever the shop sign does.
            if (shopSign == null)
            {
                return;
            }

            shopSign.gameObject.SetActive(false);
            randomEventSign.gameObject.SetActive(false);
            itemSigns[0].gameObject.SetActive(false);
            itemSigns[1].gameObject.SetActive(false);
        }
        
        public void OpenEntrance()
        {
            SoundManager.Inst.PlaySEForce(openClip);

            // 入口ドアを開く
            foreach (var entrance in entrances)
            {
                entrance.Open();
            }
        }

        public void CloseEntrance()
        {
            // Closing adds a low camera shake, which opening does not.
            CameraManager.Inst.Shake(ShakeType.Low);
            SoundManager.Inst.PlaySEForce(closeClip);

            // ドアを閉じる
            foreach (var entrance in entrances)
            {
                entrance.Close();
            }
        }
    }
}
