/*
 * Lets an idol revive its linked enemies each time it sings. For every dead reviver, a line of
 * note particles travels from the idol toward it, then a circle of notes plays on it, and it is
 * revived only if the idol is still alive. Events from KdSubject are received while this component
 * is enabled. The idol's death hides all notes, kills every reviver with an exp and money reward
 * each, and stops pending revivals; a reviver's death just turns its aura off.
 */
using PathologicalGames;
using System.Collections;
using UnityEngine;

namespace Alvimex {
    public class IdolReviver : MonoBehaviour, IObserver<TargetEventData> {
    [SerializeField]
        private float lineDuration = 2f;
        [SerializeField]
        private float circleDuration = 1f;
        [SerializeField]
        private float lineDurationMargin = 0.2f;

        [SerializeField]
        private Idol idol;
        [SerializeField]
        private Enemy[] revivers;
        [SerializeField]
        private GameObject auraEffectPrefab;
        [SerializeField]
        private EffectDefine reviveEffect;
        [SerializeField]
        private Transform circleOnpuPrefab;
        [SerializeField]
        private Transform lineOnpuPrefab;
        [SerializeField]
        private AudioClip singClip;

        /// <summary>
        /// Per-reviver effects and coroutines, two slots each, indexed in parallel with revivers.
        /// </summary>
        private GameObject[] auras = new GameObject[2];
        private Transform[] circleTs = new Transform[2];
        private ParticleSystem[] circles = new ParticleSystem[2];
        private ParticleSystem[] lines = new ParticleSystem[2];
        private Coroutine[] reviveCoroutines = new Coroutine[2];

        private void Awake() {
            // Subscribes OnSing to the idol's sing callback. The effect instances are created once
            // here and reused for every revival.
            idol.SingCallback += OnSing;
            for (int i = 0; i < revivers.Length; i++) {
                // オーラ
                auras[i] = Instantiate(auraEffectPrefab, revivers[i].transform.position,
                    Quaternion.identity, revivers[i].transform);
                auras[i].SetActive(false);
                // 円オンプ
                circleTs[i] = Instantiate(circleOnpuPrefab.gameObject, transform).transform;
                circles[i] = circleTs[i].GetComponentInChildren<ParticleSystem>();
                // 線オンプ
                lines[i] = Instantiate(lineOnpuPrefab, transform).GetComponent<ParticleSystem>();
            }
        }

        private void OnSing() {
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(singClip);

            for (int i = 0; i < revivers.Length; i++) {
                // Only dead revivers get a revival. The coroutine is stored so the idol's death
                // can stop it; slots that were never started stay null.
                if (revivers[i].IsDead())
                    reviveCoroutines[i] = StartCoroutine(SpawnOnpu(i));
            }
        }

        private IEnumerator SpawnOnpu(int index) {
            var enemy = revivers[index];
            var line = lines[index];

            line.transform.position = idol.center.position;

            var positionTouched = enemy.center.position;
            positionTouched.x -= 2; // なぜかちょっとずれてるので

            var positionIdol = idol.center.position;
            positionIdol.y = positionTouched.y;
            line.transform.forward = positionTouched - idol.transform.position;
            // Speed is distance divided by lineDuration, so particles that live lineDuration
            // seconds cover the gap: 8 units with a lineDuration of 2 gives a speed of 4.
            var speed = Vector3.Distance(positionIdol, positionTouched) / lineDuration;

            var main = line.main;
            main.startLifetime = lineDuration;
            main.startSpeed = speed;
            line.Play();
            // Waits lineDuration plus lineDurationMargin before stopping the line and playing the
            // circle at the enemy's center.
            yield return new WaitForSeconds(lineDuration + lineDurationMargin);
            line.Stop();
            circles[index].Play();
            circleTs[index].transform.position = enemy.center.position;
            yield return new WaitForSeconds(circleDuration);
            circles[index].Stop();

            Revive(enemy);
        }

        private void Revive(Enemy enemy) {
            // If the idol died during the note sequence, the enemy stays dead.
            if (idol.IsDead()) return;

            auras[System.Array.IndexOf(revivers, enemy)].SetActive(true);
            reviveEffect.Play(enemy.transform.position, Vector3.forward, 1f, 1f);

            enemy.Revive();
        }

        public void OnTrigger(TargetEventData eventData) {
            if (eventData.eventType != TargetEventTypes.Dead) return;

            // Dead events are expected to carry an Enemy in data.
            var target = (Enemy)eventData.data;
            if (target == idol) {
                // 線と円オンプをなくす
                foreach (var c in circles)
                    if (c != null) c.gameObject.SetActive(false);
                foreach (var l in lines)
                    if (l != null) l.gameObject.SetActive(false);

                // Each reviver is killed and yields one AddExp and one money drop of 1 at its
                // position.
                foreach (var r in revivers) {
                    r.Kill();
                    StageStatus.Current.AddExp();
                    SingletonMonoBehaviour<DropItemSpawner>.Inst.DropMoney(r.transform.position, 1);
                }

                foreach (var c in reviveCoroutines)
                    this.StopCoroutineNullOK(c);
            } else {
                for (int i = 0; i < revivers.Length; i++) {
                    if (revivers[i] == target) {
                        auras[i].SetActive(false);
                        return;
                    }
                }
            }
        }

        protected virtual void OnEnable() {
            KdSubject.AddListener(this);
        }

        protected virtual void OnDisable() {
            KdSubject.RemoveListener(this);
        }
    }
}
