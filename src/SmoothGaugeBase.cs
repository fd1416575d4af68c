/*
 * Eases a displayed gauge value toward the value reported by GetCurrent on unscaled time, and
 * passes the fill ratio to the subclass's Refresh(float). Speed depends on the remaining gap, so
 * large jumps close faster than small ones.
 */
using UnityEngine;

namespace Alvimex {
    public abstract class SmoothGaugeBase : MonoBehaviour {
        [SerializeField]
        private float diffMin;
        [SerializeField]
        private float diffMax;
        [SerializeField]
        private float gaugePerSecMin=200;
        [SerializeField]
        private float gaugePerSecMax=400;

        private float gaugePerSec;

        protected float currentValue;
        protected float toValue;

        protected abstract float GetCurrent();
        protected abstract float GetMax();
        protected abstract void Refresh(float rate);

        protected virtual void Update() {
            float value = GetCurrent();

            if (value != toValue) {
                toValue = value;
            }

            if (toValue == currentValue) return;
            
            float diff = Mathf.Abs(toValue - currentValue);

            // Below diffMin the speed is gaugePerSecMin and above diffMax it is gaugePerSecMax; in
            // between it is linear. With limits 0 and 100 and the default speeds 200 and 400, a
            // gap of 50 moves 300 per second.
            if (diff < diffMin) {
                gaugePerSec = gaugePerSecMin;
            } else if (diff > diffMax) {
                gaugePerSec = gaugePerSecMax;
            } else {
                gaugePerSec = Mathf.Lerp(gaugePerSecMin, gaugePerSecMax, (diff - diffMin) / (diffMax - diffMin));
            }
            
            // The clamps stop currentValue from passing toValue in either direction.
            if (toValue >= currentValue) {
                currentValue = Mathf.Clamp(currentValue + gaugePerSec * Time.unscaledDeltaTime, 0, toValue);
            } else {
                currentValue = Mathf.Clamp(currentValue - gaugePerSec * Time.unscaledDeltaTime, toValue, GetMax());
            }

            Refresh();
        }

        protected void Refresh() {
            float max = GetMax();
            // A max of 0 gives a ratio of 0 instead of dividing by zero.
            if (max == 0) {
                Refresh(0);
            } else {
                Refresh(currentValue / max);
            }
        }
    }
}
