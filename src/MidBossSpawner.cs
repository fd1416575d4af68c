/*
 * Holds back a room's mid-boss until its normal enemies are dead. Init registers all of them with
 * the room. Any Dead event heard while enabled rechecks the normal enemies, and once all are dead
 * it starts the device spawn after effectDelay.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Alvimex
{
    public class MidBossSpawner : MonoBehaviour, IObserver<TargetEventData> {
        [SerializeField]
        private Enemy midBoss;

        [SerializeField]
        private Enemy[] normalEnemies;

        [SerializeField]
        private float effectDelay;

        private MidBossSpawnDevice device;
        private bool isMidBossSpawned;

        /// <summary>
        /// The mid-boss stays hidden until MidBossSpawnDevice activates it.
        /// </summary>
        private void Awake() {
            midBoss.gameObject.SetActive(false);
        }

        public void Init(ControlAreaBattleRoom room, MidBossSpawnDevice device) {
            this.device = device;
            if (midBoss is JumpChan) {
                device.transform.localScale = Vector3.one * 1.1f;
            }

            room.AddDesignatedEnemy(midBoss);

            foreach (var enemy in normalEnemies) {
                room.AddDesignatedEnemy(enemy);
            }
        }

        /// <summary>
        /// The flag is set before the delay, so deaths during that delay cannot spawn a second
        /// boss. With no normal enemies, the first Dead event spawns it.
        /// </summary>
        public void OnTrigger(TargetEventData eventData) {
            if (eventData.eventType == TargetEventTypes.Dead) {
                if (isMidBossSpawned) {
                    return;
                }

                if (IsAllNormalEnemiesDead()) {
                    isMidBossSpawned = true;
                    StartCoroutine(SpawnMidBoss());
                }
            }
        }

        private IEnumerator SpawnMidBoss() {
            yield return new WaitForSeconds(effectDelay);
            device.Spawn(midBoss);
        }

        private bool IsAllNormalEnemiesDead() {
            return normalEnemies.All(e => e.IsDead());
        }

        protected virtual void OnEnable() {
            KdSubject.AddListener(this);
        }

        protected virtual void OnDisable() {
            KdSubject.RemoveListener(this);
        }
    }
}
