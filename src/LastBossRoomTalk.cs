/*
 * Plays the scripted scene before the final battle. The camera moves toward the portal and the
 * main character speaks. Then it plays the core-get animation, whose Spine "CoreGet" event puts
 * the core in its hand and switches the portal off half a second later. It carries the core along
 * two move points, plants it, and fires a pulse wave. The callback from StartAnim runs at the
 * pulse wave and again after the other characters are blown away. Cancel stops the sequence and
 * hides the whole object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using DG.Tweening;
using Spine;
using Spine.Unity;

namespace Alvimex{
    public class LastBossRoomTalk : MonoBehaviour{
        [SerializeField] Transform cameraPoint = default;
        [SerializeField, Header("MainRoboko")] Transform robokoSet = default;
        [SerializeField] SkAnimChara mainRoboko = default;
        [SerializeField] SkAnimChara dashSpreader = default;

        [SerializeField] Transform robokoMovePoint1 = default;
        [SerializeField] Transform robokoMovePoint2 = default;

        [SerializeField] Transform coreHandPoint = default;
        [SerializeField] GameObject lastBossCore = default;
        [SerializeField] GameObject dashSkEffet = default;

        [SerializeField, Header("Others")] SkAnimChara[] robokos = default;
        [SerializeField] Vector3[] blowPositions = default;
        

        [SerializeField] EffectDefine coreHitEffect = default;
        [SerializeField] Transform pulseWave = default;
        [SerializeField] Transform lastBossCorePoint = default;
        [SerializeField] LastBossPortal portal = default;

        [SerializeField] AudioClip portalDownClip = default;
        [SerializeField] AudioClip coreGetClip = default;
        [SerializeField] AudioClip coreSetClip = default;
        [SerializeField] AudioClip pulseWaveClip = default;

        [SerializeField] float cameraMoveDuration = default;
        [SerializeField] float cameraMoveDelay = default;

        [SerializeField] float toCameraZ = default;
        [SerializeField] float poratlCameraStayDuration = default;

        [SerializeField] float startDelay = default;

        [SerializeField] float moveDuration = default;
        [SerializeField] float pulseWait = default;

        [SerializeField] float blowDelay = default;
        [SerializeField] float blowDuration = default;

        UnityAction callback;
        Coroutine coroutine;

        void Start(){
            dashSpreader.skAnim.AnimationState.SetAnimation(0,"Fly",true);
            dashSpreader.skAnim.AnimationState.SetAnimation(1,"BoosterFrameAnimation",true);
            dashSpreader.skAnim.AnimationState.SetAnimation(2,"BoosterAnimationNormal",true);

            // Subscribes to the main character's Spine events. This is how the core pickup and the
            // set sound are timed to the animation.
            mainRoboko.skAnim.AnimationState.Event += OnEvent;
        }

        public void StartAnim(UnityAction callback){
            this.callback = callback;
            coroutine = StartCoroutine(Anim());
        }
        IEnumerator Anim(){
            // Moves the camera point to (0, 0, toCameraZ), replacing its x and y. It comes back to
            // Vector3.zero later.
            yield return cameraPoint.DOMove(Vector3.forward*toCameraZ,cameraMoveDuration).SetEase(Ease.InOutSine).SetLink(gameObject).WaitForCompletion();

            yield return new WaitForSeconds(poratlCameraStayDuration);

            mainRoboko.fukidashi.ShowParallel("M_LastBossRoom0",2.5f);

            yield return new WaitForSeconds(2.5f);

            var trackEntry = mainRoboko.skAnim.AnimationState.SetAnimation(0,"LastBossRoom/OnJetCoreGet",false);
            yield return new WaitUntil(() => trackEntry.IsComplete);

            // This move is not awaited, so it runs alongside the group's first move below. It
            // starts after cameraMoveDelay.
            cameraPoint.DOMove(Vector3.zero,cameraMoveDuration).SetDelay(cameraMoveDelay).SetEase(Ease.InOutSine).SetLink(gameObject).WaitForCompletion();

            mainRoboko.skAnim.AnimationState.AddAnimation(1,"LastBossRoom/OnJetGo1",false,0.1f);

            yield return robokoSet.DOMove(robokoMovePoint1.position,moveDuration).SetEase(Ease.InOutSine).SetLink(gameObject).WaitForCompletion();

            // A ScaleX of -1 mirrors both skeletons so they face the other way for the second leg.
            mainRoboko.skAnim.skeleton.ScaleX = -1;
            dashSpreader.skAnim.skeleton.ScaleX = -1;

            yield return new WaitForSeconds(0.5f);
            mainRoboko.fukidashi.ShowParallel("M_LastBossRoom1",1.5f);

            //ロボコアニメ再生Go2
            mainRoboko.skAnim.AnimationState.SetEmptyAnimation(1,0);
            // Clearing track 1 first makes Go2 play now instead of queuing behind Go1.
            mainRoboko.skAnim.AnimationState.AddAnimation(1,"LastBossRoom/OnJetGo2",false,0.1f);

            yield return robokoSet.DOMove(robokoMovePoint2.position,moveDuration).SetEase(Ease.InOutSine).SetLink(gameObject).WaitForCompletion();

            mainRoboko.skAnim.AnimationState.SetEmptyAnimation(1,0);

            trackEntry = mainRoboko.skAnim.AnimationState.SetAnimation(0,"LastBossRoom/OnJetCoreSet",false);

            yield return new WaitUntil(() => trackEntry.IsComplete);

            // Detaches the core from the hand and leaves it at the core point, then shrinks it to
            // nothing over half a second.
            lastBossCore.transform.SetParent(transform.parent);
            lastBossCore.transform.position = lastBossCorePoint.position;
            lastBossCore.transform.DOScale(0,0.5f).SetLink(gameObject);
            
            coreHitEffect.Play();


            yield return new WaitForSeconds(pulseWait);
            SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(pulseWaveClip);
            // The pulse wave grows to 16 times its scale over one second and then hides itself.
            pulseWave.DOScale(16,1).SetLink(gameObject).OnComplete(() => pulseWave.gameObject.SetActive(false));

            // In LastBossRoom this callback starts the battle.
            callback.Invoke();

            yield return new WaitForSeconds(blowDelay);

            dashSkEffet.SetActive(false);
            dashSpreader.skAnim.AnimationState.SetEmptyAnimation(1,0);
            dashSpreader.skAnim.AnimationState.SetEmptyAnimation(2,0);

            // blowPositions is read by the same index, so it needs at least as many entries as
            // robokos. Entries without a speech bubble play only the animation and the move.
            for(int i = 0; i < robokos.Length;i++){
                if(robokos[i].fukidashi != null){
                    robokos[i].fukidashi.ShowParallel("M_LastBossRoomwa-",1,true);
                }
                robokos[i].skAnim.AnimationState.SetAnimation(0,"Dead",false);
                robokos[i].transform.DOMove(blowPositions[i],blowDuration).SetLink(gameObject).SetEase(Ease.OutSine);
            }

            // Restores the core's scale, which DOScale shrank to 0, before hiding it.
            lastBossCore.transform.localScale = Vector3.one;
            lastBossCore.gameObject.SetActive(false);

            // The second call reaches StartLastBattle again in LastBossRoom, where the isInitEnd
            // check returns early.
            callback.Invoke();
        }

        public void Cancel(){
            this.StopCoroutineNullOK(coroutine);
            // Deactivating the GameObject also stops any other coroutines on this component.
            gameObject.SetActive(false);
        }

        void OnEvent(TrackEntry trackEntry, Spine.Event e){
            if(e.Data.Name == "CoreGet"){
                SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(coreGetClip);
                lastBossCore.transform.SetParent(coreHandPoint);
                // Places the core at the hand point, 0.1 units toward the camera on z, and half a
                // second later powers the portal down.
                lastBossCore.transform.localPosition = new Vector3(0,0,-0.1f);
                this.InvokeDelayTime(0.5f,() => {
                    portal.Off();
                    SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(portalDownClip);
                });
                return;
            }else if(e.Data.Name == "CoreSet"){
                SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(coreSetClip);
            }
        }
    }
}
