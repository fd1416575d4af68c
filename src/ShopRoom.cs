/*
 * Sets the shop's lighting and music on entry. If StageStatus reports isShopChanDead, it swaps to
 * the alternate light and fades the music out over 2 s; otherwise it plays the shop clip. On exit
 * the stage music resumes unless the next room is an event room.
 */
using UnityEngine;

namespace Alvimex
{
    public class ShopRoom : StageRoom
    {
        [SerializeField] private AudioClip clip;
        [SerializeField] private GameObject mainLight;
        [SerializeField] private GameObject shopChanDeadLight;

        protected override void Enter()
        {
            base.Enter();
            SingletonMonoBehaviour<SoundManager>.Inst.ReserveBGMTime();
            if (StageStatus.Current.isShopChanDead)
            {
                mainLight.SetActive(false);
                shopChanDeadLight.SetActive(true);
                SingletonMonoBehaviour<SoundManager>.Inst.FadeOutBGM(2f);
            }
            else
            {
                SingletonMonoBehaviour<SoundManager>.Inst.PlayBGM(clip);
            }
        }

        public void HideSignEmission()
        {
            if (entranceAsset.shopSign != null)
            {
                entranceAsset.shopSign.GetComponent<ShopSign>().HideEmission();
            }
        }

        public override void Exit(RoomData nextRoom)
        {
            base.Exit(nextRoom);
            SingletonMonoBehaviour<SoundManager>.Inst.ReserveBGMTime();
            // A null next room also resumes the stage music.
            if (nextRoom == null || nextRoom.type != RoomType.Event)
            {
                SingletonMonoBehaviour<PlayingManager>.Inst.PlayBGM();
            }
        }
    }
}
