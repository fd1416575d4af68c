/*
 * Fades a full-screen Image to opaque while a scene loads in the background, then fades it back
 * out when FinishLoad is called. TransScene holds scene activation until its fade-in ends and
 * stores the duration and colour that FinishLoadCoroutine reuses. UI input is disabled at the
 * start and only re-enabled at the end of the fade-out, so every load needs a FinishLoad call.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
namespace Alvimex
{
    public class TransitionManager : SingletonMonoBehaviour<TransitionManager>
    {
        [SerializeField]
        private Image image;
        public bool IsTransition { get; private set; }
        /// <summary>
        /// 遷移時間
        /// </summary>
        public float TransDuration { get; set; }

        Coroutine finishCoroutine;
        bool isBlack;

        private float GetDeltaTime()
        {
            // Switches to unscaled time while timeScale is 0, so fades still move during pause or
            // hit stop.
            return !SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0() ? Time.deltaTime : Time.unscaledDeltaTime;
        }

        /// <summary>
        /// シーンリロード
        /// </summary>
        /// <param name="interval"></param>
        public void Reload(float interval = 0.5f)
        {
            LoadLevel(SceneManager.GetActiveScene().name, interval, true);
        }

        public void LoadLevel(string scene, float interval = 0.5f, bool isBlack = true)
        {
            StartCoroutine(TransScene(scene, interval, isBlack));
        }

        /// <summary>
        /// With a duration of 0.5, alpha is 0.5 after 0.25 s, and activation is allowed once time
        /// passes the duration; a zero duration still runs one frame, in which Lerp clamps the
        /// infinite ratio and goes straight to opaque.
        /// </summary>
        private IEnumerator TransScene(string scene, float duration, bool isBlack = true)
        {
            // Cancels a fade-out still running from a previous load, so it cannot re-enable input
            // during this one.
            this.StopCoroutineNullOK(finishCoroutine);
            TransDuration = duration;
            this.isBlack = isBlack;
            // inputの無効
            InputManager.Inst.ToggleUIInput(false);
            InputManager.Inst.ClearUIStack();
            IsTransition = true;
            var async = SceneManager.LoadSceneAsync(scene);
            async.allowSceneActivation = false;
            float time = 0f;
            Color color = isBlack ? Color.clear : new Color(1f, 1f, 1f, 0f);
            while (time <= duration)
            {
                time += GetDeltaTime();
                color.a = Mathf.Lerp(0f, 1f, time / duration);
                image.color = color;
                yield return null;
            }

            async.allowSceneActivation = true;

            yield return async;
        }

        /// <summary>
        /// シーン変更完了
        /// </summary>
        public void FinishLoad()
        {
            // Ignored unless a load started through TransScene is pending.
            if (!IsTransition) { return; }
            finishCoroutine = StartCoroutine(FinishLoadCoroutine());
        }

        IEnumerator FinishLoadCoroutine()
        {
            float time = 0f;
            // Starts from the colour TransScene faded in, at full alpha.
            Color color = isBlack ? Color.black : Color.white;
            yield return null;
            while (time <= TransDuration)
            {
                time += GetDeltaTime();
                color.a = Mathf.Lerp(1f, 0f, time / TransDuration);
                image.color = color;
                yield return null;
            }
            // inputの有効
            InputManager.Inst.ToggleUIInput(true);
            IsTransition = false;
            finishCoroutine = null;
        }
    }
}
