/*
 * Uses one battle room as either a gun room or a gear room. By room type it switches which object
 * set is active and moves the first sign's stand position, all before base initialization. When
 * the battle finishes, a coroutine flashes the floor's emission colour and then fades it to an end
 * colour. Disabling an entered room sets the end colour directly.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class GunGearRoom : BattleRoom
    {
        [SerializeField] private float floorBaseFadeoutDuration = 1f;
        [SerializeField] private GameObject gunRoomObjs;
        [SerializeField] private GameObject gearRoomObjs;
        [SerializeField] private SpriteRenderer floorBase;
        [SerializeField, ColorUsage(false, true)] private Color flashFloorBaseColor;
        [SerializeField, ColorUsage(false, true)] private Color endFloorBaseColor;

        public override void Init(RoomData roomData, EntranceAsset entranceAsset)
        {
            // Any type other than Gun is treated as a gear room. signDatas[0] is changed before
            // base.Init runs.
            if (roomData.type == RoomType.Gun)
            {
                gunRoomObjs.SetActive(true);
                gearRoomObjs.SetActive(false);
                signDatas[0].standPos = new Vector3(4f, 0f, 11.253f);
            }
            else
            {
                gunRoomObjs.SetActive(false);
                gearRoomObjs.SetActive(true);
                signDatas[0].standPos = new Vector3(4f, 0f, 12.844f);
            }

            base.Init(roomData, entranceAsset);
        }


        public override void FinishBattle()
        {
            base.FinishBattle();
            StartCoroutine(ChangeFloorBaseColor());
        }

        /// <summary>
        /// Runs in two phases. First it eases from the current colour to the flash colour over half
        /// of floorBaseFadeoutDuration, then to the end colour over the full duration; with the
        /// default of 1, that is 0.5 s plus 1 s. After each frame step it also waits while
        /// TimeManager reports a zero time scale.
        /// </summary>
        private IEnumerator ChangeFloorBaseColor()
        {
            float tmpTime = 0f;
            var startColor = floorBase.material.GetColor(Consts.emissionColorId);
            var flashDuration = floorBaseFadeoutDuration / 2f;
            while (tmpTime <= flashDuration)
            {
                tmpTime += Time.deltaTime;
                floorBase.material.SetColor(Consts.emissionColorId, Easings.Ease(startColor, flashFloorBaseColor, tmpTime / flashDuration, DG.Tweening.Ease.OutSine));
                yield return null;

                while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0())
                {
                    yield return null;
                }
            }
            
            tmpTime = 0f;
            while (tmpTime <= floorBaseFadeoutDuration)
            {
                tmpTime += Time.deltaTime;
                floorBase.material.SetColor(Consts.emissionColorId, Easings.Ease(flashFloorBaseColor, endFloorBaseColor, tmpTime / floorBaseFadeoutDuration, DG.Tweening.Ease.InSine));
                yield return null;
                while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0())
                {
                    yield return null;
                }
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Only entered rooms are reset, so an unvisited room keeps its starting floor colour.
            if (roomData.isEntered)
            {
                floorBase.material.SetColor(Consts.emissionColorId, endFloorBaseColor);
            }
        }
    }
}
