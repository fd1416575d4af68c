/*
 * A coin pickup that is reused through a spawn pool, falling under gravity and later homing in on
 * the player. OnSpawned resets its per-use state. Update pulses the material emission and starts a
 * reserved chase once its time arrives, then steers the coin. Collection is blocked until
 * getEnableTime has passed, and Consume adds gold to the player and despawns the coin.
 */
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

namespace Alvimex {

    public class DropMoney : DropItem {

        [SerializeField]
        private int gold;

        [SerializeField]
        private Collider platformCol;

        [SerializeField]
        private SpriteRenderer spriteRenderer;

        [SerializeField]
        private float emissionSpeed;

        [SerializeField]
        private AudioClip dropMoneyClip;

        [SerializeField]
        private float getEnableTime;

        private bool isChaseReserved;
        private bool isChasing;
        private bool needCollisionClip;
        private bool isClipSounded;
        private float chaseStartTime;
        /// <summary>
        /// Homing speed in units per second, shared by all coins.
        /// </summary>
        private static readonly float chaseSpeed = 40f;

        private float getEnableTimer;

        /// <summary>
        /// Pooled coins are reused, so every flag, the collider, gravity and the pickup delay are
        /// reset on each spawn.
        /// </summary>
        protected virtual void OnSpawned(SpawnPool pool) {
            this.pool = pool;
            isPicked = false;
            isChasing = false;
            isChaseReserved = false;
            platformCol.enabled = true;
            rb.useGravity = true;
            needCollisionClip = isClipSounded = false;
            getEnableTimer = Time.time + getEnableTime;
        }

        protected override void Update() {
            base.Update();
            float emission = Mathf.PingPong(Time.time * emissionSpeed, 0.1f);
            // Writing to sharedMaterial pulses every coin that uses the material in step, with
            // emission moving between 0 and 0.1.
            spriteRenderer.sharedMaterial.SetColor(Consts.emissionColorId, new Color(emission, emission, emission));
            if (isChaseReserved && !isChasing) {
                if (Time.time >= chaseStartTime) {
                    StartChase();
                }
            }
            if (isChasing) {
                // Velocity is recomputed each frame, giving a constant speed of 40 toward the
                // player's current position.
                rb.velocity = (PlayingManager.Inst.Player.transform.position - transform.position).normalized * chaseSpeed;
            }
        }

        /// <summary>
        /// A coin that falls below ground starts homing, so it can still reach the player.
        /// </summary>
        protected override void OnUnderGround() {
            if (!isChasing) {
                StartChase();
            }
        }

        protected override void Consume() {
            getEffect.Play(PlayingManager.Inst.Player.transform.position, Vector3.forward);
            PlayerStatus.Current.GainMoney(gold);
            Despawn();
        }

        public void StartChase() {
            isChasing = true;
            // Turning off the platform collider and gravity lets the coin fly straight through to
            // the player.
            platformCol.enabled = false;
            rb.useGravity = false;
        }

        /// <summary>
        /// Update starts the chase once Time.time reaches chaseStartTime; calling this again moves
        /// the start time.
        /// </summary>
        public void ReserveChase(float delay) {
            chaseStartTime = Time.time + delay;
            isChaseReserved = true;
        }

        public void SetCollisionClipFlag() {
            needCollisionClip = true;
        }

        /// <summary>
        /// The drop sound plays at most once per spawn, and only after SetCollisionClipFlag.
        /// </summary>
        private void OnCollisionEnter(Collision collision) {
            if (needCollisionClip && !isClipSounded) {
                SoundManager.Inst.PlaySE(dropMoneyClip);
                isClipSounded = true;
            }
        }

        protected override void OnCollisionOrTrigger(int layer) {
            // Until the timer passes, contacts are ignored so a freshly ejected coin is not picked
            // up at once.
            if (Time.time < getEnableTimer) {
                return;
            }
            base.OnCollisionOrTrigger(layer);
        }

        protected override void UnBindRoom() {
            DropItemSpawner.Inst.UnbindMoney(this);
        }

        /// <summary>
        /// Changes to sharedMaterial persist on the material itself, so the emission is reset to
        /// black.
        /// </summary>
        private void OnDestroy() {
            spriteRenderer.sharedMaterial.SetColor(Consts.emissionColorId, Color.black);
        }

    }

}
