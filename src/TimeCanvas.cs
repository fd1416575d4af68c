/*
 * Formats a time as minutes, seconds and hundredths in a TextMeshPro label, either from SetTime or
 * every frame from StageStatus.Current.PlayTime when usePlayTime is set. TimeSplit splits
 * milliseconds by integer division, and TimeCanvas pads the parts by choosing a format string.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Alvimex {
    public class TimeSplit {
        public int m = default;
        public int s = default;
        public int ms = default;

        /// <summary>
        /// t is in milliseconds and ms holds hundredths; for example, 125678 gives m 2, s 5 and ms
        /// 67.
        /// </summary>
        public void Split(int t) {
            // Datetime使ったほうがかっこいいと思うけど
            // たまに2桁を越える時刻になるような問題が発生したのでマニュアルで分解

            int s = t / 1000;
            ms = (t % 1000)/10;
            m = s / 60;
            this.s = s % 60;
        }
    }

    public class TimeCanvas : MonoBehaviour {
        [SerializeField]
        private TextMeshProUGUI textMesh=default;
        [SerializeField]
        private bool usePlayTime = false;

        private TimeSplit ts;

        void Awake() {
            ts = new TimeSplit();
        }

        void Update() {
            if (usePlayTime) ShowPlayTime();
        }

        public void FadeOut() {
            // Without SetUpdate, this fade follows scaled time.
            GetComponent<CanvasGroup>().DOFade(0, 1).SetLink(gameObject);
        }

        /// <summary>
        /// 秒数を指定
        /// </summary>
        /// <param name="t"></param>
        public void SetTime(float t) {
            // Seconds are converted to whole milliseconds by truncation.
            ts.Split((int) (t * 1000));
            SetTime();
        }

        public void SetColor(Color c) {
            textMesh.color = c;
        }

        private void ShowPlayTime() {
            // Nothing is shown while no stage status exists.
            if (StageStatus.Current == null) return;
            ts.Split((int) (StageStatus.Current.PlayTime * 1000));
            SetTime();
        }

        /// <summary>
        /// Padding comes from a literal 0 placed before one-digit seconds or hundredths, as in
        /// 2:05.07. Minutes are left out when they are zero, giving 5.07.
        /// </summary>
        private void SetTime() {
            if (ts.m != 0) {
                if (ts.s >= 10) {
                    if (ts.ms >= 10) {
                        textMesh.SetText("{0}:{1}.{2}", ts.m, ts.s, ts.ms);
                    } else {
                        textMesh.SetText("{0}:{1}.0{2}", ts.m, ts.s, ts.ms);
                    }
                } else {
                    if (ts.ms >= 10) {
                        textMesh.SetText("{0}:0{1}.{2}", ts.m, ts.s, ts.ms);
                    } else {
                        textMesh.SetText("{0}:0{1}.0{2}", ts.m, ts.s, ts.ms);
                    }
                }
            } else {
                if (ts.ms >= 10) {
                    textMesh.SetText("{0}.{1}", ts.s, ts.ms);
                } else {
                    textMesh.SetText("{0}.0{1}", ts.s, ts.ms);
                }
            }
        }
    }
}
