/*
 * Drives the prolog scene after the first talk. A state machine stays idle until PrologEnd is
 * called, fires an explosion once the player walks past a point, then runs a talk with the chief
 * and robokos when the player goes further left. The talk plays speech bubbles in a set order,
 * inserts a roboko attack at one index, and ends by launching the chief's group on a physics jump.
 * Each frame, Update also hides the jumper after it falls and sets the room's left limit.
 */
using UnityEngine;
using Spine.Unity;
using DG.Tweening;
using UnityEngine.Playables;
using System.Collections;
using MonsterLove.StateMachine;
using UnityEngine.Events;
using TMPro;

namespace Alvimex
{
    public class PrologHakaseCaptured : MonoBehaviour
    {
        [SerializeField] PrologTalkFellow prologTalk;

        /// <summary>
        /// Idle waits for PrologEnd and the player, and Explosion waits for the player to reach
        /// talkChiefX. Nothing in this class leaves ChiefAndRobokos.
        /// </summary>
        enum States
        {
            Idle,
            Explosion,
            ChiefAndRobokos,
        }

        [SerializeField, Header("Explosion")] Vector3 explosionPoint;
        [SerializeField] float minX = -10f;
        [SerializeField] EffectDefine explosionEffect;
        [SerializeField] float fadeDuration = 0.5f;
        [SerializeField] float fadeOutedDuration = 0.5f;

        [SerializeField] float talkChiefX;
        [SerializeField] AudioClip prologBGM;
        [SerializeField] GameObject fireEffect;

        [SerializeField, Header("TalkChief")] FukidashiPoint[] fukidashiPoints;
        /// <summary>
        /// These are indices into fukidashiPoints, one per line; the line index i also picks the
        /// text key "M_Prolog" + i.
        /// </summary>
        [SerializeField] int[] fukidashiPointOrders;
        [SerializeField] SkeletonAnimation robokoL;
        [SerializeField] SkeletonAnimation robokoR;
        [SerializeField] SkeletonAnimation chief;
        [SerializeField] SkeletonAnimation roboko;
        [SerializeField] Transform cameraPoint;
        [SerializeField] Transform playerPoint;
        [SerializeField] EffectDefine jumpEffect;
        [SerializeField] Rigidbody jumpMember;
        [SerializeField] Transform jumpTo;

        /// <summary>
        /// This is the index in fukidashiPointOrders whose line is shown without waiting and is
        /// followed by the roboko attack.
        /// </summary>
        [SerializeField, Header("ToRoboko")] int toRobokoOrderIndex;
        [SerializeField] EffectDefine hitEffect;
        [SerializeField] Transform toRobokoPoint;
        [SerializeField] float moveDuration;


        Player player;

        StateMachine<States, Driver> fsm;

        void Start()
        {
            chief.AnimationState.SetAnimation(2, "Help", true);
            player = PlayingManager.Inst.Player;
            robokoL.AnimationState.SetAnimation(2, "Prolog/Pose", false);
            robokoR.AnimationState.SetAnimation(2, "Prolog/Pose", false);
            roboko.AnimationState.SetAnimation(0, "Prolog/HeadShake", true);

            fsm = new StateMachine<States, Driver>(this);
            fsm.ChangeState(States.Idle);
        }

        void Update()
        {
            // The Driver's Update invokes the current state's _Update method, such as Idle_Update.
            fsm.tmpTime += Time.deltaTime;
            fsm.Driver.Update.Invoke();
            // Once the jumping group has fallen below a fixed height, it is hidden.
            if (jumpMember.gameObject.activeSelf && jumpMember.transform.position.y < -8.322815f)
            {
                jumpMember.gameObject.SetActive(false);
            }
            // While the player is more than 7 units left of the explosion point, the room's left
            // limit is set to minX; with the point at x = 0, this applies for x < -7.
            if (player.transform.position.x < explosionPoint.x - 7f) 
            {
                PlayingManager.Inst.Room.minCorner.x = minX;
            }
        }

        void Idle_Update()
        {
            // Nothing triggers until PrologTalkFellow's Finish calls PrologEnd.
            if (!isPrologEnd)
            {
                return;
            }

            if (player.transform.position.x < explosionPoint.x && player.transform.position.z > explosionPoint.z )
            {
                fsm.ChangeState(States.Explosion);
            }
        }

        bool isPrologEnd;
        public void PrologEnd()
        {
            isPrologEnd = true;
        }

        IEnumerator Explosion_Enter()
        {
            // The fellow's side reacts first, which also stops its crowd.
            prologTalk.OnExplosion();
            InputManager.Inst.DisablePlayerInput();
            explosionEffect.Play();
            fireEffect.SetActive(true);
            SoundManager.Inst.FadeOutBGM(1f);
            yield return new WaitForSeconds(0.5f);
            player.Emote(Emos.Surprise);
            player.Aim.SetDir(Dir8.W);

            yield return new WaitForSeconds(1f);
            SoundManager.Inst.PlayBGM(prologBGM, 1f, 1f);
            InputManager.Inst.EnablePlayerInput();
        }

        void Explosion_Update()
        {
            if (player.transform.position.x < talkChiefX)
            {
                fsm.ChangeState(States.ChiefAndRobokos);
            }
        }

        IEnumerator ChiefAndRobokos_Enter()
        {
            player.Aim.SetDir(Dir8.NW);
            InputManager.Inst.DisablePlayerInput();
            // The camera and player are rearranged while the screen is black, then the fade is
            // reset after fadeOutedDuration.
            yield return ScreenEffect.Inst.FadeOut(fadeDuration);
            CameraManager.Inst.EnableSubVCam(cameraPoint);

            player.Move(playerPoint.position);
            player.Aim.SetDir(Dir8.N);
            player.skAnim.AnimationState.SetAnimation(0, "Prolog/N1", true);
            player.GetComponentInChildren<PlayerBaseAnim>().ToggleKnifeEmission(true);

            yield return new WaitForSeconds(fadeOutedDuration);
            yield return ScreenEffect.Inst.FadeReset(fadeDuration);

            for (int i = 0; i < fukidashiPointOrders.Length; i++)
            {
                // At the attack index the bubble runs in parallel for 1.3 seconds, so the roboko
                // move starts at once; every other line waits for its completion callback.
                if (i == toRobokoOrderIndex)
                {
                    fukidashiPoints[fukidashiPointOrders[i]].ShowParallel("M_Prolog" + i, 1.3f);
                }
                else
                {
                    // Reset before each line so the wait below only ends on this line's callback.
                    isFukidashiComplete = false;
                    fukidashiPoints[fukidashiPointOrders[i]].Show("M_Prolog" + i, onComplete: OnCompleteFukidashi);

                    yield return new WaitUntil(() => isFukidashiComplete);
                }

                if (i == toRobokoOrderIndex)
                {
                    yield return RobokoToHakase();
                }
            }

            robokoL.AnimationState.SetAnimation(2, "Prolog/Jump_L", false);
            robokoR.AnimationState.SetAnimation(2, "Prolog/Jump_R", false);
            robokoR.skeleton.ScaleX = 1;
            chief.AnimationState.SetAnimation(2, "Captured", true);

            player.skAnim.AnimationState.SetAnimation(0, "Prolog/N3", false);
            // Launches the group, then waits 1 second before handing back the camera and input and
            // showing the portal arrow.
            Jump();

            yield return new WaitForSeconds(1f);
            CameraManager.Inst.DisableSubVCam();
            ((Home)PlayingManager.Inst.Room).portal.ToggleArrow(true);
            InputManager.Inst.EnablePlayerInput();
        }

        bool isFukidashiComplete;
        void OnCompleteFukidashi()
        {
            isFukidashiComplete = true;
        }

        IEnumerator RobokoToHakase()
        {
            var trackEntry = roboko.AnimationState.SetAnimation(0, "Prolog/MoveToHakase", true);
            trackEntry.TimeScale = 2f;
            roboko.transform.parent.transform.DOMove(toRobokoPoint.position, moveDuration).SetEase(Ease.Linear);

            // The swing starts 0.35 s before arrival and the hit lands 0.05 s before it; with
            // moveDuration 1, the swing is at 0.65 s and the hit at 0.95 s.
            yield return new WaitForSeconds(moveDuration - 0.35f);
            robokoR.AnimationState.SetAnimation(2, "Melee/SpearSwing", false);
            yield return new WaitForSeconds(0.3f);
            hitEffect.Play().transform.parent = transform;

            roboko.AnimationState.SetAnimation(0, "Dead", false);
            // Knocks roboko back 7 units along the normalized (-1, 0, -1) diagonal, about 4.95
            // units on both x and z.
            roboko.transform.parent.DOMove(roboko.transform.position + new Vector3(-1, 0, -1).normalized * 7f, 0.7f).SetEase(Ease.OutCubic);
            player.skAnim.AnimationState.SetAnimation(0, "Prolog/N2", false);
            player.skAnim.AnimationState.AddAnimation(0, "Prolog/N1", true, 1f);

            yield return new WaitForSeconds(0.5f);
        }

        void Jump()
        {
            jumpEffect.Play(jumpMember.transform.position, Vector3.forward);

            SetChara(chief);
            SetChara(robokoL);
            SetChara(robokoR);
            jumpMember.isKinematic = false;
            // Gravity is scaled by the member's GravityScale so the computed launch matches how
            // this body falls.
            Vector3 velocity = Utils.GetParabolaVelocityAngleFix(jumpMember.position, jumpTo.position, 30, Physics.gravity.y * jumpMember.GetComponent<GravityScale>().gravityScale);
            jumpMember.velocity = velocity;
        }
        /// <summary>
        /// Moves a character to the default physics layer and draws it behind, at sorting order -10
        /// on the Default sorting layer.
        /// </summary>
        void SetChara(SkeletonAnimation sk)
        {
            sk.gameObject.layer = LayerMasks.defaultLayer;
            sk.GetComponent<MeshRenderer>().sortingOrder = -10;
            sk.GetComponent<MeshRenderer>().sortingLayerName = "Default";
        }
    }
}
