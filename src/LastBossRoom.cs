/*
 * Stages the final boss encounter on top of BossRoom. Enter hides the player and stops the
 * play-time count. MovePlayerFromEntrance parks the player with input off until isInitEnd is set.
 * BossStaging runs the elevator animation, then the talk scene, then StartLastBattle. A skip press
 * fades the screen, cancels elevator, portal and talk, and jumps straight to StartLastBattle. Once
 * the boss is beaten, OnBeatTimelineEnd sets the stage type to FinalCut and reloads. On that
 * reload Awake hands the elevator, portal and talk to a FinalCut instance and removes this
 * component.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Alvimex{
    public class LastBossRoom : BossRoom{

        [Header("LastBossRoom")]
        [SerializeField] LastBossElevator elevator = default;
        [SerializeField] LastBossPortal portal = default;
        [SerializeField] LastBossRoomTalk talk = default;

        [SerializeField] float entranceClearDuration = 1f;
        [SerializeField, Header("EntranceTransparent")] GameObject entranceTranparent = default;
        [SerializeField] Renderer entranceGround = default;
        [SerializeField] SpriteRenderer doorSR = default;

        [SerializeField] float startDelay = default;

        [SerializeField] float fadeInDuration = default;

        bool isInitEnd = false;
        bool isSkipPressed;
        bool isSkipEnabled;

        protected override void Awake(){
            base.Awake();

            if(SingletonMonoBehaviour<GameManager>.Inst.StageType == StageTypes.FinalCut){
                var f = Instantiate(AssetManager.Get<GameObject>("FinalCut"),transform.parent).GetComponent<FinalCut>();
                f.InheritBossRoom(elevator,portal,talk);
                // Removes only this component. The room's GameObject and the handed-over objects
                // remain for FinalCut.
                Destroy(this);
            }
        }

        /// <summary>
        /// Skip is read only when all three flags allow it: the battle has not started, skip has
        /// not been pressed, and BossStaging has opened the skip window.
        /// </summary>
        void Update(){
            if(isInitEnd)return;
            if(isSkipPressed)return;
            if(!isSkipEnabled)return;

            if(SingletonMonoBehaviour<InputManager>.Inst.Skip.WasPressedThisFrame()){
                Skip();
            }
        }

        /// <summary>
        /// isSkipPressed makes this run once. The cancel calls run inside the fade-out callback, so
        /// the scene is cut while the screen is covered. The battle starts only after the fade back
        /// in.
        /// </summary>
        void Skip(){
            if(isSkipPressed){
                return;
            }
            isSkipPressed = true;

            SingletonMonoBehaviour<ScreenEffect>.Inst.FadeOut(0.25f,() => {
                elevator.Cancel();
                portal.Cancel();
                talk.Cancel();
                SingletonMonoBehaviour<CameraManager>.Inst.DisableSubVCam();
                SingletonMonoBehaviour<ScreenEffect>.Inst.FadeReset(0.25f,() => {
                    StartLastBattle();
                });
            },true);
        }

        /// <summary>
        /// Places the player 4 units behind entrance point 2 and turns player input off, but keeps
        /// the Skip action enabled. The player stays there until StartLastBattle sets isInitEnd,
        /// then waits another half second.
        /// </summary>
        protected override IEnumerator MovePlayerFromEntrance(Vector3 basePos,int fromDir){
            LockEntranceMoveCol();

            player.Movement.StopMovementNoInertia();
            player.Move(entrancePoints[2] - Vector3.forward*4f);

            SingletonMonoBehaviour<InputManager>.Inst.DisablePlayerInput();
            SingletonMonoBehaviour<InputManager>.Inst.Skip.Enable();

            yield return new WaitUntil(() => isInitEnd);

            yield return new WaitForSeconds(0.5f);
            
			SingletonMonoBehaviour<InputManager>.Inst.EnablePlayerInput();

            if(SingletonMonoBehaviour<InputManager>.Inst.UsingController){
                player.Aim.SearchTargetNear(player.transform.position,false,100f,false);
            }

			// The base entrance walk runs as its own coroutine. Because of that, the next line
			// makes the player visible as soon as the walk starts, not after it ends.
			StartCoroutine(base.MovePlayerFromEntrance(basePos, fromDir));
            SingletonMonoBehaviour<PlayingManager>.Inst.IsPlayerInvisible = false;
		}
        /// <summary>
        /// Hides the player and pauses the play-time count before the base entry logic runs. The
        /// count resumes in StartLastBattle.
        /// </summary>
        protected override void Enter(){
            SingletonMonoBehaviour<PlayingManager>.Inst.IsPlayerInvisible = true;
            SingletonMonoBehaviour<PlayingManager>.Inst.IsCountPlayTime = false;

            base.Enter();
            player.Aim.ResetTarget();
        }
        protected override IEnumerator BossStaging(){
            // A blend time of 0 makes the switch to the sub camera an instant cut.
            SingletonMonoBehaviour<CameraManager>.Inst.SetDefaultBlendTime(0);
            SingletonMonoBehaviour<CameraManager>.Inst.EnableSubVCam(cameraPoint);

            Boss boss = Enemies[0].GetComponent<Boss>();
            elevator.SetBoss(boss);
            
            // In a virtual boss battle the intro is skipped entirely, and the battle starts at
            // once.
            if(SingletonMonoBehaviour<GameManager>.Inst.IsVirtualBossBattle()){
                elevator.Cancel();
                portal.Cancel();
                talk.Cancel();
                StartLastBattle();
                yield break;
            }

            yield return new WaitForSeconds(startDelay);

            // Skip is accepted only from this point, after startDelay. Presses before that are
            // ignored.
            isSkipEnabled = true;
            SingletonMonoBehaviour<ScreenEffect>.Inst.FadeReset(fadeInDuration);

            elevator.StartAnim(() => {
                talk.StartAnim(() => {
                    SingletonMonoBehaviour<CameraManager>.Inst.ResetDefaultBlendTime();
                    StartLastBattle();
                });
            });
        }

        /// <summary>
        /// Empty, so the base room's own call to StartBattle does nothing. The battle begins only
        /// through StartLastBattle, which calls base.StartBattle itself.
        /// </summary>
        protected override void StartBattle(){}

        /// <summary>
        /// Both the skip path and the talk callback arrive here. The isInitEnd check makes the
        /// first caller start the battle and turns any later call into a no-op. Setting isInitEnd
        /// also releases the wait in MovePlayerFromEntrance.
        /// </summary>
        void StartLastBattle(){
            if(isInitEnd){
                return;
            }

            isInitEnd = true;
            Enemies[0].GetComponent<LastBoss>().IsInitStart = true;

            SingletonMonoBehaviour<CameraManager>.Inst.DisableSubVCam();

            maxZ = 0f;
            isBattleStarted = true;
            KdSubject.Trigger(new SystemEventData(SystemEventTypes.BossStart,Enemies));

            SingletonMonoBehaviour<PlayingManager>.Inst.IsCountPlayTime = true;
            
			base.StartBattle();
        }
        public override void OnBeatTimelineEnd(){
            base.OnBeatTimelineEnd();
            
            SingletonMonoBehaviour<PlayingManager>.Inst.IsCountPlayTime = false;
            SingletonMonoBehaviour<InputManager>.Inst.DisablePlayerInput();

            // Play time is counted only between StartLastBattle and this method. The speed-clear
            // achievement therefore depends on battle time, and only on Hard difficulty.
            if(StageStatus.Current.PlayTime <= Consts.highSpeedClearTime && SaveManager.Inst.Game.difficulty == Difficulty.Hard){
                SingletonMonoBehaviour<AchievementManager>.Inst.UnlockAchievement(Achievements.SpeedClear);
            }

            // After 1.2 s the stage type becomes FinalCut before the reload, so Awake on the
            // reloaded scene sets up the final cut.
            this.InvokeDelayTime(1.2f,() => {
                SingletonMonoBehaviour<GameManager>.Inst.StageType = StageTypes.FinalCut;
                SingletonMonoBehaviour<TransitionManager>.Inst.Reload(0.5f);
            });
        }
        /// <summary>
        /// Empty overrides turn off the base room's player reset, entrance opening, reward spawn
        /// and cheat entrance for this room.
        /// </summary>
        protected override void ResetPlayerState(){}

        protected override void OnEndPlayerMove(){
            base.OnEndPlayerMove();
            StartCoroutine(TransparentEntrance());
        }
        /// <summary>
        /// After half a second, fades the entrance ground and door alpha from 1 to 0 over
        /// entranceClearDuration. The door's emission scales down with the alpha. For example, with
        /// a duration of 1, at t=0.25 the alpha is 0.75 and the emission is 75% of the colour
        /// cached at the start. Clamp01 keeps the alpha at 0 when the last frame overshoots.
        /// </summary>
        IEnumerator TransparentEntrance(){
            yield return new WaitForSeconds(0.5f);
            entranceTranparent.SetActive(true);
            entranceAsset.entrances[2].gameObject.SetActive(false);
            float tmpTime = 0;
            var c = Color.white;
            var emissionColor = doorSR.material.GetColor(Consts.emissionColorId);
            int id = Shader.PropertyToID("_BaseColor");
            while(tmpTime < entranceClearDuration){
                tmpTime += Time.deltaTime;
                c.a = Mathf.Clamp01(1f - tmpTime/entranceClearDuration);
                entranceGround.material.SetColor(id,c);
                doorSR.color = c;
                doorSR.material.SetColor(Consts.emissionColorId,Color.Lerp(Color.black,emissionColor,c.a));
                yield return null;
            }
        }
        public override void OpenEntrance(){}
        protected override void SpawnReward(){}
        protected override void CheatEntrance(){}
    }
}
