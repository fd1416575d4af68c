using System.Collections;
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// guide to the dungeon
    /// </summary>
    public class Portal : PlayerEvent
    {
        [SerializeField] private float jumpAngle;
        [SerializeField] private float underY;
        [SerializeField] private float gravity;
        [SerializeField] private float jumpClipDelay;
        [SerializeField] private EffectDefine jumpEffect;
        [SerializeField] private AudioClip jumpClip;
        [SerializeField] private GameObject arrow;
        [SerializeField] private Vector3 jumpTargetPos;

        protected override void Awake()
        {
            base.Awake();

            // The dungeon arrow is hidden during the prologue.
            arrow.SetActive(!PlayingManager.Inst.IsProlog());
        }

        protected override void ExecuteImpl()
        {
            base.ExecuteImpl();
            StartCoroutine(Do());
        }

        private IEnumerator Do()
        {
            // Counted on every dungeon entry, before the jump starts.
            SaveManager.Inst.Game.PlayCount++;

            // The dungeon run always starts from stage 0.
            GameManager.Inst.StageNo = 0;
            GameManager.Inst.StageType = StageTypes.Dungeon;

            InputManager.Inst.DisablePlayerInput();

            var p = PlayingManager.Inst.Player;
            p.Dash.DashStop();

            // effect for start the event
            this.InvokeDelayTime(jumpClipDelay, () =>
            {
                SoundManager.Inst.PlayOneShot(jumpClip);
            });
            jumpEffect.Play(p.transform.GetXZPosition(), Vector3.forward);

            // IMPORTANT to enable gravity
            p.SetDroppableState(gravity);

            // Detach the camera target so the camera does not follow the jump
            p.cameraTarget.SetParent(p.transform.parent);
            p.Character.animParam.enterPortal = true;

            // to jump
            p.GetComponent<KdCharacterTargetJump>().StartJump(GetJumpTargetPos(), jumpAngle);

            // move to next rom through dungeon entrance
            var tmpTime = 0f;
            // Ends when the player drops below underY or after 2 seconds, so the reload happens
            // even if the fall never reaches that height.
            while (p.transform.position.y > underY && tmpTime < 2)
            {
                tmpTime += Time.deltaTime;
                yield return null;
            }

            SoundManager.Inst.FadeOutBGM(0.5f);
            TransitionManager.Inst.Reload(0.5f);
        }

        /// <summary>
        /// target position to jump
        /// Dynamically decide the position of Dungeon entrance when actually jumping
        /// If fixed, dynamically determine the current position + local coordinates
        /// </summary>
        /// <returns></returns>
        private Vector3 GetJumpTargetPos()
        {
            // jumpTargetPos is an offset from where the player stands when jumping, not a world
            // position.
            return PlayingManager.Inst.Player.transform.position + jumpTargetPos;
        }

        /// <summary>
        /// show/hide to the arrow
        /// </summary>
        /// <param name="isShow"></param>
        public void ToggleArrow(bool isShow)
        {
            arrow.SetActive(isShow);
        }
    }
}
