/*
 * Runs the scripted ending scene, then loads "StaffRoll". Awake freezes player input, hides the
 * real player and the HUD, points the camera and subscribes to Spine events on three characters.
 * Start launches Play, which runs balloon lines and animations strictly in order through nested
 * coroutines. Spine events fire side effects such as choco drops, sounds and parallel lines along
 * the way. Every balloon takes the next "M_FinalCut" id from a shared counter, so the order of
 * calls fixes which line each balloon shows. Finish is reached either at the end of the sequence
 * or by Skip, and its guard makes the scene load happen once.
 */
using UnityEngine;
using System.Collections;
using Spine;
using DG.Tweening;

namespace Alvimex
{
    public class FinalCut : RoomBase
    {
        [SerializeField] private Transform cameraPoint;
        [SerializeField] private float cameraDistance;
        [SerializeField] private float startDelay;

        [Header("Sound")]
        [SerializeField] private AudioClip bgm;

        [Header("Player")]
        [SerializeField] private SkAnimChara playerChara;
        [SerializeField] private Transform toPlayerPoint;
        [SerializeField] private float moveDuration;
        [SerializeField] private Emotion emotion;
        [SerializeField] private AudioClip chocoSearchClip;
        [SerializeField] private EffectDefine chocoPickOutEffect;
        
        [Header("Roboko")]
        [SerializeField] private EffectDefine eatEffect;
        [SerializeField] private EffectDefine recoveryEffect;
        [SerializeField] private AudioClip pakuClip;

        [Header("shopchan")]
        [SerializeField] private SkAnimChara shopChan;
        [SerializeField] private float entryClipDelay;
        [SerializeField] private float shopChanEntryToZ;
        [SerializeField] private float shopChanEntryDuration;
        [SerializeField] private float shopchanDropDelay;
        [SerializeField] private float shopchanEndDelay;
        [SerializeField] private float chocoTorque;
        [SerializeField] private Vector3 dropRangeMin;
        [SerializeField] private Vector3 dropRangeMax;
        [SerializeField] private Transform chokoPoint;
        [SerializeField] private Transform chocoPrefab;
        [SerializeField] private AudioClip shopchanEntryClip;
        [SerializeField] private AudioClip chocoDropClip;

        [Header("Charas")]
        [SerializeField] private SkAnimChara hakase;
        [SerializeField] private SkAnimChara robokoMain;
        [SerializeField] private SkAnimChara robokoSub;
        [SerializeField] private SkAnimChara jumpchan;
        [SerializeField] private SkAnimChara magician;
        [SerializeField] private SkAnimChara dashSpreader;
        [SerializeField] private float moveRobokoDuration;
        [SerializeField] private Transform movePosMagician;
        [SerializeField] private Transform movePosJump;

        /// <summary>
        /// Keeps Finish from running twice. Once set, it also mutes the choco drop sound.
        /// </summary>
        private bool isFinished;
        private bool isSkipped;
        /// <summary>
        /// ShowMsg sets this and OnFinishFukidashi clears it. Every ShowMsg wait shares this one
        /// flag.
        /// </summary>
        private bool waitMsg;
        private int msgCount;
        /// <summary>
        /// Each read has a side effect: it returns the current id and advances the counter. The
        /// first read gives "M_FinalCut0" and the next gives "M_FinalCut1". Adding, removing or
        /// reordering any call that reads it shifts every later line.
        /// </summary>
        private string MsdId
        {
            get
            {
                var id = "M_FinalCut" + msgCount;
                ++msgCount;
                return id;
            }
        }

        /// <summary>
        /// Stops the elevator and the portal and hides the talk object handed over from the boss
        /// room.
        /// </summary>
        public void InheritBossRoom(LastBossElevator elevator, LastBossPortal portal, LastBossRoomTalk talk)
        {
            elevator.Cancel();
            portal.OffSoon();
            talk.gameObject.SetActive(false);
        }

        protected override void Awake()
        {
            base.Awake();

            // スタート
            SingletonMonoBehaviour<SoundManager>.Inst.PlayBGM(bgm);

            // 操作禁止とスキップ
            SingletonMonoBehaviour<InputManager>.Inst.DisablePlayerInput();
            // Skip is enabled here, but Update acts on it only when the game is already cleared.
            SingletonMonoBehaviour<InputManager>.Inst.Skip.Enable();

            // VOLUMEのセット
            SingletonMonoBehaviour<VolumeManager>.Inst.SetProfile(volumeProfile);

            // HUDを非表示に
            SingletonMonoBehaviour<GUIManager>.Inst.ToggleHUD(false);

            // 存在インスタンスと死んだ時に帰るところの設定
            SingletonMonoBehaviour<PlayingManager>.Inst.IsCountPlayTime = false;
            SingletonMonoBehaviour<PlayingManager>.Inst.Room = this;

            // The real player is hidden; playerChara is the separate figure animated in the scene.
            player.gameObject.SetActive(false);

            SingletonMonoBehaviour<CameraManager>.Inst.SetTarget(cameraPoint);
            SingletonMonoBehaviour<CameraManager>.Inst.SetCameraDistance(cameraDistance);

            // These handlers are not unsubscribed here.
            shopChan.skAnim.AnimationState.Event += OnShopChanEvent;
            robokoMain.skAnim.AnimationState.Event += OnRobokoEvent;
            playerChara.skAnim.AnimationState.Event += OnPlayerEvent;
        }

        private void Start()
        {
            // 固定アニメのセット
            hakase.skAnim.AnimationState.SetAnimation(2, "Idle_R", true);
            playerChara.skAnim.AnimationState.SetAnimation(0, "FinalCut/Idle1", true);
            magician.skAnim.AnimationState.SetAnimation(1, "OffCane", false);

            // ストーリースタート
            StartCoroutine(Play());
        }

        private IEnumerator Play()
        {
            yield return new WaitForSeconds(startDelay);

            // ドクター挨拶
            yield return ShowMsg(robokoMain.fukidashi);

            // 所員挨拶
            yield return ShowMsg(hakase.fukidashi);

            // ジャンプ歩兵挨拶
            yield return ShowMsg(jumpchan.fukidashi);

            // マジシャン挨拶
            yield return ShowMsg(magician.fukidashi);

            // 準備
            yield return ShowMsg(robokoMain.fukidashi);

            // 主人公登場
            yield return MovePlayer();

            // おやつを食べる
            yield return EatChoco();

            // ショップちゃん登場
            yield return EnterShopchan();
        }

        /// <summary>
        /// Walks the player figure to toPlayerPoint with walk, SW and MouthScale layered on tracks
        /// 0 to 2. It then empties tracks 1 and 2 with no mix and waits for GiveChoco to complete.
        /// SetLink ties the tween's lifetime to this object.
        /// </summary>
        private IEnumerator MovePlayer()
        {
            playerChara.skAnim.AnimationState.SetAnimation(0, "SE/Walk", true);
            playerChara.skAnim.AnimationState.SetAnimation(1, "SE/SW", false);
            playerChara.skAnim.AnimationState.SetAnimation(2, "MouthScale", false);
            yield return playerChara.transform.DOMove(toPlayerPoint.position, moveDuration)
                .SetEase(Ease.InOutSine).SetLink(gameObject).WaitForCompletion();

            playerChara.skAnim.AnimationState.SetEmptyAnimation(1, 0f);
            playerChara.skAnim.AnimationState.SetEmptyAnimation(2, 0f);

            var t = playerChara.skAnim.AnimationState.SetAnimation(0, "FinalCut/GiveChoco", false);
            yield return new WaitUntil(() => t.IsComplete);
        }

        // おやつを食べる
        private IEnumerator EatChoco()
        {
            var t = robokoMain.skAnim.AnimationState.SetAnimation(0, "FinalCut/IdleToSit", false);
            yield return new WaitUntil(() => t.IsComplete);

            // もらった
            yield return ShowMsg(robokoMain.fukidashi);

            // おやつ渡し
            t = robokoMain.skAnim.AnimationState.SetAnimation(0, "FinalCut/GetChoco", false);
            yield return new WaitUntil(() => t.IsComplete);

            // おやつァ
            yield return ShowMsg(hakase.fukidashi);

            // いただき
            t = robokoMain.skAnim.AnimationState.SetAnimation(0, "FinalCut/EatChoco", false);
            yield return new WaitUntil(() => t.IsComplete);

            yield return ShowMsg(robokoMain.fukidashi);

            t = robokoMain.skAnim.AnimationState.SetAnimation(0, "FinalCut/Glad", false);
            // ShowMsg in the ChocoJump handler can set waitMsg while robokoMain is animating, so
            // this waits for that balloon as well as for Glad.
            yield return new WaitUntil(() => t.IsComplete && !waitMsg);

            // 正気が戻った
            robokoMain.skAnim.AnimationState.SetAnimation(1, "FinalCut/BlueEye", false);
            recoveryEffect.Play();

            // メカマジシャンにやらせて？
            yield return ShowMsg(robokoMain.fukidashi);

            magician.skAnim.AnimationState.SetAnimation(0, "FinalCut/Move", true);
            // Neither move tween is awaited directly; the fixed wait below covers them. Because of
            // its 0.1 second delay, jumpchan finishes 0.1 seconds after that wait ends.
            magician.transform.DOMove(movePosMagician.position, moveRobokoDuration)
                .SetEase(Ease.InOutSine).SetLink(gameObject).onComplete = ()
                => magician.skAnim.AnimationState.SetAnimation(0, "Idle", true);

            jumpchan.skAnim.AnimationState.SetAnimation(0, "FinalCut/Move", true);
            jumpchan.transform.DOMove(movePosJump.position, moveRobokoDuration)
                .SetDelay(0.1f).SetEase(Ease.InOutSine).SetLink(gameObject).onComplete = () =>
                    jumpchan.skAnim.AnimationState.SetAnimation(0, "FinalCut/Stand2", true);

            yield return new WaitForSeconds(moveRobokoDuration);

            playerChara.skAnim.AnimationState.SetAnimation(0, "FinalCut/Idle3", true);

            // 所員、「いいんですね』」
            yield return ShowMsg(hakase.fukidashi);

            // ちゃんよし
            yield return ShowMsg(robokoMain.fukidashi);

            // マジシャン「任せろ」
            yield return ShowMsg(magician.fukidashi);

            // ジャンプ「けねったから……」
            yield return ShowMsg(jumpchan.fukidashi);

            // 所員「ああ～……（小声）」
            yield return ShowMsg(hakase.fukidashi);

            // These final looping poses hold until Finish changes the scene.
            magician.skAnim.AnimationState.SetAnimation(0, "FinalCut/Happy", true);
            robokoMain.skAnim.AnimationState.SetAnimation(0, "FinalCut/DanceWithChoco", true);
            robokoSub.skAnim.AnimationState.SetAnimation(0, "Event/Dance", true);
            jumpchan.skAnim.AnimationState.SetAnimation(0, "FinalCut/Happy", true);

            playerChara.skAnim.AnimationState.SetAnimation(0, "FinalCut/LastPose", true);
            dashSpreader.skAnim.AnimationState.SetAnimation(0, "Happy", true);
        }

        private IEnumerator EnterShopchan()
        {
            shopChan.skAnim.AnimationState.SetAnimation(0, "FinalCut/Entry", true);
            // The balloon starts before the entry move so both run together. Its WaitUntil is only
            // yielded after the move and the drop delay.
            var wait = ShowMsg(shopChan.fukidashi);

            this.InvokeDelayTime(entryClipDelay, () => SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(shopchanEntryClip));

            yield return shopChan.transform.DOMoveZ(shopChanEntryToZ,
                    shopChanEntryDuration).SetEase(Ease.Linear).SetLink(gameObject)
                .WaitForCompletion();

            shopChan.skAnim.AnimationState.SetAnimation(0, "Idle", true);

            yield return new WaitForSeconds(shopchanDropDelay);
            yield return wait;

            shopChan.skAnim.AnimationState.SetAnimation(0, "FinalCut/DropChoco", true);
            // ShowParallel does not touch waitMsg, so this line is timed by shopchanEndDelay
            // rather than awaited. The chocos themselves are spawned by the "DropChoco" Spine
            // event of this animation.
            shopChan.fukidashi.ShowParallel(MsdId, Consts.fukidashiDuration, false, null);

            yield return new WaitForSeconds(shopchanEndDelay);

            // With the flag set, an extra angry line, the robbed pose on track 1 and a sweat
            // emotion are added. The extra time totals fukidashiDuration, split as 1 second plus
            // fukidashiDuration - 1; for example, 3 seconds becomes 1 + 2.
            if (StageStatus.Current.isShopChanDead)
            {
                shopChan.skAnim.AnimationState.SetAnimation(0, "FinalCut/Anger", true);
                shopChan.fukidashi.ShowParallel(MsdId, Consts.fukidashiDuration, false, null);
                yield return new WaitForSeconds(1f);

                playerChara.skAnim.AnimationState.SetAnimation(1, "FinalCut/LastPose_Robbed", false);
                emotion.gameObject.SetActive(true);
                emotion.Init(Emos.Sweat);

                yield return new WaitForSeconds(Consts.fukidashiDuration - 1f);
            }

            Finish();
        }

        private void Update()
        {
            // Skipping needs both the skip input and a cleared save.
            if (SingletonMonoBehaviour<InputManager>.Inst.Skip.WasPressedThisFrameAndEnabled()
            && SaveManager.Inst.Game.IsClear())
            {
                Skip();
            }
        }

        private void Skip()
        {
            if (isSkipped) return;
            isSkipped = true;
            Finish();
        }

        /// <summary>
        /// Sets the shared flag and shows the next line with OnFinishFukidashi as its callback. It
        /// returns a WaitUntil that ends once the flag is cleared. While balloons overlap,
        /// whichever finishes first clears the flag for all waiters.
        /// </summary>
        private WaitUntil ShowMsg(FukidashiPoint fp)
        {
            waitMsg = true;
            fp.Show(MsdId, false, OnFinishFukidashi);
            return new WaitUntil(() => !waitMsg);
        }

        private void DropChocos()
        {
            // Two chocos are spawned per event. i % 2 flips the horizontal sign, so i = 0 goes to
            // +x and i = 1 to -x. Spin is chocoTorque scaled by 0.8 to 1.2, with its direction
            // from Utils.GetRandomDir.
            for (var i = 0; i < 2; ++i)
            {
                var rb = Instantiate(chocoPrefab, chokoPoint.position, Quaternion.identity).GetComponentInChildren<Rigidbody>();
                rb.AddTorque(Vector3.forward * Random.Range(0.8f, 1.2f) * chocoTorque * Utils.GetRandomDir());
                rb.velocity = new Vector3((i % 2 == 0 ? 1 : -1) * Random.Range(dropRangeMin.x, dropRangeMax.x),
                                          Random.Range(dropRangeMin.y, dropRangeMax.y),
                                          Random.Range(dropRangeMin.z, dropRangeMax.z));
            }
            // After Finish, chocos still spawn, but the drop sound is not played.
            if (!isFinished)
            {
                SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(chocoDropClip);
            }
        }

        private void OnFinishFukidashi()
        {
            waitMsg = false;
        }

        /// <summary>
        /// Fades the BGM over 2 seconds and requests the "StaffRoll" scene. The guard makes both
        /// the sequence end and Skip safe to reach it.
        /// </summary>
        private void Finish()
        {
            if (isFinished) return;
            isFinished = true;
            SingletonMonoBehaviour<SoundManager>.Inst.FadeOutBGM(2f);
            SingletonMonoBehaviour<TransitionManager>.Inst.LoadLevel("StaffRoll", 2f, true);
        }

        /// <summary>
        /// Spine events are told apart only by their name string.
        /// </summary>
        private void OnShopChanEvent(TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.Name == "DropChoco")
            {
                DropChocos();
            }
        }

        private void OnRobokoEvent(TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.Name == "GetChoco")
            {
                playerChara.skAnim.AnimationState.SetAnimation(0, "FinalCut/Idle2", true);
            }
            else if (e.Data.Name == "Eat")
            {
                // Each "Eat" event takes the next message id for a hakase line shown in parallel.
                hakase.fukidashi.ShowParallel(MsdId, 1f, true, null);
                magician.skAnim.AnimationState.SetAnimation(0, "FinalCut/Idle_Talk", false);
                jumpchan.skAnim.AnimationState.SetAnimation(0, "FinalCut/Stand2", false);
                SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(pakuClip);
            }
            else if (e.Data.Name == "ChocoJump")
            {
                eatEffect.Play();
                SingletonMonoBehaviour<GUIManager>.Inst.PlaySpeedLine(1.5f, 1f, Color.white);
                // The returned wait is discarded here. Only the waitMsg flag it sets matters, and
                // the wait after Glad honours it.
                ShowMsg(robokoMain.fukidashi);
                robokoSub.skAnim.AnimationState.SetAnimation(0, "Event/Fu-n", false);
                magician.skAnim.AnimationState.SetAnimation(0, "FinalCut/Surprise", false);
                jumpchan.skAnim.AnimationState.SetAnimation(0, "FinalCut/Surprise", false);
                playerChara.skAnim.AnimationState.SetAnimation(0, "FinalCut/Surprise", false);
                hakase.skAnim.AnimationState.SetAnimation(2, "Surprise2", false);
            }
        }

        /// <summary>
        /// Spine events on the player figure trigger its effect and sound.
        /// </summary>
        private void OnPlayerEvent(TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.Name == "ChocoPickOut")
            {
                chocoPickOutEffect.Play();
            }
            else if (e.Data.Name == "ChocoSearch")
            {
                SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(chocoSearchClip);
            }
        }
    }
}
