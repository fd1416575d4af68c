/*
 * A pooled effect that widens from zero to full X and Z scale over a given duration (Show) or
 * shrinks back (Hide), while Y stays 1. It pauses while TimeManager reports a time scale of 0, and
 * Hide despawns it at the end.
 */
using System.Collections;
using PathologicalGames;
using UnityEngine;

namespace Alvimex {
    public class TeleportShotEffect : MonoBehaviour {
        private float duration;
        private SpawnPool pool;

        private bool isShowing, isHiding;

        void OnSpawned(SpawnPool pool) {
            this.pool = pool;
            // Pooled instances are reused, so both guards are cleared on every spawn; Show and
            // Hide each run at most once per spawn.
            isShowing = isHiding = false;
        }

        public void Show(float duration) {
            if (isShowing) return;
            this.duration = duration;
            isShowing = true;
            StartCoroutine(Show());
        }

        IEnumerator Show() {
            float tmpTime = 0f;
            while (tmpTime < duration) {
                // Example: duration 0.5 at tmpTime 0.25 gives a scale of (0.5, 1, 0.5).
                Vector3 ls = Vector3.one * (tmpTime / duration);
                ls.y = 1f;
                transform.localScale = ls;
                tmpTime += Time.deltaTime;
                yield return null;
                while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0()) yield return null;
            }
        }

        public void Hide(float duration) {
            if (isHiding) return;
            isHiding = true;
            this.duration = duration;
            StartCoroutine(Hide());
        }

        IEnumerator Hide() {
            float tmpTime = 0f;
            while (tmpTime < duration) {
                Vector3 ls = Vector3.one * (1f - tmpTime / duration);
                ls.y = 1f;
                transform.localScale = ls;
                tmpTime += Time.deltaTime;
                yield return null;
                while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0()) yield return null;
            }

            if (gameObject.activeSelf) pool.Despawn(transform);
        }
    }
}
