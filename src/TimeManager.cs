/*
 * Controls Time.timeScale for pause, hit stop and slow motion, and passes pause state to
 * SoundManager. OnTrigger maps system events to TogglePause. HitStop keeps its coroutine in one
 * field, which both a new HitStop and the start of slow motion cancel. Both effects check
 * isPausing when they end, so a pause that began meanwhile keeps time frozen.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class TimeManager : SingletonMonoBehaviour<TimeManager>, IObserver<SystemEventData>
    {
        /// <summary>
        /// Unpausing always sets timeScale to 1, which also ends any slow-motion scale.
        /// </summary>
        public void TogglePause(bool toggle)
        {

            Time.timeScale = toggle ? 0 : 1;
            isPausing = toggle;

            if (isPausing) 
            {
                // SoundManager.Pause acts on its pooled SE sources only.
                SoundManager.Inst.Pause(); // BGMSEも止める
            }
            else
            {
                SoundManager.Inst.UnPause();
            }
        }

        public bool IsTimeScale0()
        {
            // The exact comparison holds because a zero scale only comes from assigned literals.
            return Time.timeScale == 0f;
        }

        private Coroutine coroutine;
        private bool isPausing;

        /// <summary>
        /// 0.02 s is 50 physics steps per second of game time.
        /// </summary>
        private const float defaultFixedTimeStep = 0.02f;


        /// <summary>
        /// ヒットストップ
        /// </summary>
        /// <param name="duration"></param>
        public void HitStop(float duration)
        {
            // Restarting cancels the previous hit stop, so durations do not stack and the latest
            // call decides when time resumes.
            this.StopCoroutineNullOK(coroutine);

            coroutine = StartCoroutine(HitStopAndStart(duration));
        }

        private IEnumerator HitStopAndStart(float duration)
        {
            Time.timeScale = 0f;
            // A realtime wait is needed because scaled-time waits never finish at timeScale 0.
            yield return new WaitForSecondsRealtime(duration);
            // If a pause began during the hit stop, time stays at 0; otherwise TogglePause(false)
            // restores scale 1 and unpauses SE.
            if (!isPausing)
            {
                TogglePause(false);
            }
        }

        /// <summary>
        /// ボスを倒したときのスローモーション
        /// </summary>
        /// <param name="duration"></param>
        /// <param name="timeScale"></param>
        public void ToggleBossDestorySlowMotion(float duration, float timeScale)
        {
            // The coroutine is not stored, so HitStop cannot cancel a running slow motion.
            StartCoroutine(SlowMotionCoroutine(duration, timeScale));
        }

        private IEnumerator SlowMotionCoroutine(float duration, float timeScale)
        {
            this.StopCoroutineNullOK(coroutine);
            Time.timeScale = timeScale;
            // At a timeScale of 0.2 the step becomes 0.004 s, which keeps 50 physics steps per
            // real second.
            Time.fixedDeltaTime = defaultFixedTimeStep * timeScale; // バレットタイムのため遅くしたスピードで物理演算する
            yield return new WaitForSecondsRealtime(duration);
            // If a real pause began during the slow motion, time stays frozen.
            if (isPausing)
            {
                Time.fixedDeltaTime = defaultFixedTimeStep;
            }
            else
            {
                ResetTimeScale();
            }
        }

        public void ResetTimeScale()
        {
            Time.timeScale = 1f;
            Time.fixedDeltaTime = defaultFixedTimeStep;
        }



        public void OnTrigger(SystemEventData eventData)
        {
            switch (eventData.eventType)
            {
                #region ポーズ
                // Entering a pause, menu, challenge or player death freezes time.
                case SystemEventTypes.PauseStart:
                case SystemEventTypes.PlayerDead:
                case SystemEventTypes.DifficultyChangeStart:
                case SystemEventTypes.VRUseItemChangeStart:
                case SystemEventTypes.LevelUpStart:
                case SystemEventTypes.GunChangeMenuStart:
                case SystemEventTypes.MapExpandStart:
                case SystemEventTypes.ChallengeStart:
                    TogglePause(true);
                    break;
                case SystemEventTypes.PauseEnd:
                case SystemEventTypes.DifficultyChangeEnd:
                case SystemEventTypes.VRUseItemChangeEnd:
                case SystemEventTypes.LevelUpEnd:
                case SystemEventTypes.GunChangeMenuEnd:
                case SystemEventTypes.MapExpandEnd:
                case SystemEventTypes.ChallengeEnd:
                    TogglePause(false);
                    break;
                #endregion

                #region ポーズ解除
                // These start and end events also restore the default fixed step, ending any slow
                // motion.
                case SystemEventTypes.TitleStart:
                case SystemEventTypes.PlayStart:
                case SystemEventTypes.GameOver:
                    TogglePause(false);
                    ResetTimeScale();
                    break;  
                    #endregion
            }
        }


        protected virtual void OnEnable()
        {
            KdSubject.AddListener(this);
        }

        protected virtual void OnDisable()
        {
            KdSubject.RemoveListener(this); ;
        }
    }
}
