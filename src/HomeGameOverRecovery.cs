using System.Collections;
using DG.Tweening;
using UnityEngine;
using Spine.Unity;

namespace Alvimex
{
    /// <summary>
    /// Tweak for when the game is over.
    /// 死亡後の復帰演出
    /// </summary>
    public class HomeGameOverRecovery : MonoBehaviour
    {
        [Header("GameOver")]
        [SerializeField] private SkeletonAnimation gameOverRoboko;
        [SerializeField] private Transform fromPoint;
        [SerializeField] private Transform toPoint;
        [SerializeField] private Transform cameraPoint;
        [SerializeField] private float startDelay;
        [SerializeField] private float gravity;
        [SerializeField] private float throwAngle;
        [SerializeField] private Portal portal;
        [SerializeField] private AudioClip throwClip;

        /// <summary>
        /// cache component
        /// </summary>
        private Player p;

        /// <summary>
        /// processing control flag
        /// </summary>
        private bool isThrown;

        void Awake()
        {
            // camera setting
            CameraManager.Inst.SetDefaultBlendTime(0);
            // The camera sits three units in front of where the player lands.
            cameraPoint.position = toPoint.position - Vector3.forward * 3f;
            // Set the camera to the position of the door
            CameraManager.Inst.EnableSubVCam(cameraPoint);

            gameOverRoboko.gameObject.SetActive(true);
            // Listens for the Throw event from the rescuer's animation.
            gameOverRoboko.AnimationState.Event += OnEvent;

            // player Setting
            p = PlayingManager.Inst.Player;
            // Stop gravity and use the following physics process
            p.Controller.GravityActive = false;
            // Gravity stays off until the Throw event turns it back on; until then LateUpdate
            // holds the player in place.
            p.SetDroppableState(gravity);
            p.Character.animParam.ejectFromPortal = true;
            // Temporarily hide the player out of view
            p.Move(Vector3.down * 100);
            // The player's own animation sends EjectFromPortalLand; this handler is removed in
            // Start once recovery ends.
            p.skAnim.AnimationState.Event += OnEvent;

            // Locking the entrance to the Dungeon to prevent Dungeon entry
            portal.gameObject.SetActive(false);

            // input lock
            InputManager.Inst.DisablePlayerInput();

            // Cleared at once so entering the room again does not replay the recovery.
            GameManager.Inst.IsGameOvered = false;
        }

        IEnumerator Start()
        {
            // Wait until Roboko has been produced
            yield return new WaitForSeconds(startDelay);
            // A timeScale of 1 also starts LateUpdate pinning the player to fromPoint.
            gameOverRoboko.timeScale = 1;

            // If the follwoing expression has been finished, Considered to have disappeared from the area
            yield return new WaitUntil(() =>
            {
                // The flag is cleared elsewhere once the eject animation ends; the recovery waits
                // on it with no time limit.
                return !p.Character.animParam.ejectFromPortal;
            });

            // Marking as available for physical processing
            p.Movement.enabled = true;
            // A layer mask of 0 lets the controller collide with every layer again.
            p.CharacterController.excludeLayers = 0;

            // Danger Zone Check
            p.IsDisableDropStageRecovery = false;

            p.CharacterEffect.ToggleSilhouette(true);

            // 入力開始
            InputManager.Inst.EnablePlayerInput();

            // dungeon entrance activation
            portal.gameObject.SetActive(true);

            CameraManager.Inst.ResetDefaultBlendTime();
            CameraManager.Inst.DisableSubVCam();

            // Only the player handler is removed; the rescuer's is left, and this object is then
            // disabled.
            p.skAnim.AnimationState.Event -= OnEvent;
            gameObject.SetActive(false);
        }

        private void LateUpdate()
        {
            // Locking player in Position
            if (!isThrown && gameOverRoboko.timeScale == 1)
            {
                // Runs after other updates each frame, so the player stays on the rescuer until
                // thrown.
                p.Move(fromPoint.position);
            }
        }

        private void OnEvent(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            // Event names must match those in the Spine animation data exactly.
            if (e.Data.Name == "Throw")
            {
                SoundManager.Inst.PlayOneShot(throwClip);
                isThrown = true;
                p.Character.animParam.ejectFromPortalThrow = true;

                // Enable gravity and lob through the Dungeon gate
                p.Controller.GravityActive = true;
                // Use dedicated state processing for throwing
                p.GetComponent<KdCharacterTargetJump>().ForceStartJump(toPoint.position, throwAngle);

            }
            // At the end of the animation... 
            else if (e.Data.Name == "EjectFromPortalLand")
            {
                var mesh = p.skAnim.GetComponent<MeshRenderer>();
                p.skAnim.gameObject.layer = LayerMasks.playerLayer;
                // Restore the display layer of the model
                mesh.sortingOrder = 0;
                // Restores normal layering; the sorting layer name must exist in the project.
                mesh.sortingLayerName = "Player";
            }
        }
    }
}
