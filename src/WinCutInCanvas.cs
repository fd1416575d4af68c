/*
 * Plays a Spine win animation chosen by stage number and tints the victory image's hue each frame,
 * both driven by serialized fields, so they can be keyframed or set in the inspector. It also
 * holds a dot rect at its world position from Awake. The canvas is turned off when PlayingManager
 * reports a VS ShopChan room.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex
{
    /// <summary> 
    /// Worldカメラに追従するカットイン
    /// </summary>
    public class WinCutInCanvas : MonoBehaviour
    {
        /// <summary>
        /// At -1 the stage comes from GameManager; any other value overrides it.
        /// </summary>
        [SerializeField]
        private int debugStageNo = -1;
        [SerializeField]
        private SkeletonGraphic skGraphic = default;

        [SerializeField]
        private RectTransform dotRect = default;

        [SerializeField]
        private Image victory = default;

        [SerializeField]
        private bool startAnim = false;

        [SerializeField]
        private float victoryHue = 0;

        private static readonly int hueId = Shader.PropertyToID("_Hue");
        private Vector3 dotPos;

        /// <summary>
        /// Holds startAnim from the previous frame, so the animation starts once when startAnim
        /// turns true, not every frame it stays true.
        /// </summary>
        private bool tmpStartAnim;

        private void Awake()
        {
            dotPos = dotRect.position;

            // Giving the image its own material copy means changing _Hue affects only this image.
            victory.material = new Material(victory.material);

            // VSしゃちゃん戦の場合は、無効にする
            if (PlayingManager.Inst.IsVSShopChanRoom())
            {
                var canvas = GetComponent<Canvas>();
                canvas.enabled = false;
            }
        }

        private void Update()
        {
            if (!tmpStartAnim && startAnim)
            {
                skGraphic.AnimationState.SetAnimation(0, GetAnimName(), false);
            }
            tmpStartAnim = startAnim;

            victory.material.SetFloat(hueId, victoryHue);
        }

        private void LateUpdate()
        {
            // LateUpdate runs after every Update, so the dot ends each frame at its Awake world
            // position, even if a parent moved.
            dotRect.position = dotPos;
        }

        private string GetAnimName()
        {
            var stageNo = debugStageNo == -1 ? GameManager.Inst.StageNo : debugStageNo;
            switch (stageNo)
            {
                case 0: return "Win/Crab";
                case 1: return "Win/FourLeg";
                case 2: return "Win/Animal";
                case 3: return "Win/Robokos";
                case 4: return "Win/Car";
                // Stage 4 gives "Win/Car"; 5 and above, and negatives, fall through to this case.
                default: return "Win/LastBoss";
            }
        }

        /// <summary>
        /// Disabling only this component also deactivates the whole object.
        /// </summary>
        private void OnDisable()
        {
            // 見えてると邪魔になるので
            gameObject.SetActive(false);
        }
    }
}
