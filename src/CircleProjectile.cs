/*
 * Builds a ring of enemy bullets that spread out, spin, then fly at the player together. OnSpawned
 * places bulletNum EnemyProjectile children evenly around this transform. Each Update turns the
 * transform by the current spin speed and advances a state machine: Expand pushes the children out
 * from startDistance to expandDistance while the spin ramps up, IdleRotate waits
 * idleRotateDuration, then Shot either runs at once or waits from Idle for an outside call, and
 * Move carries the whole ring toward the aimed point. Clear returns the attached children and the
 * ring itself to their pools.
 */
using UnityEngine;
using PathologicalGames;

namespace Alvimex
{
    /// <summary>
    /// 分裂して襲ってくる弾
    /// </summary>
    public class CircleProjectile : MonoBehaviour
    {
        /// <summary>
        /// 展開時の回転スピード
        /// </summary>
        [SerializeField] private float rotateSpeed;
        /// <summary>
        /// 展開して離れる距離
        /// </summary>
        [SerializeField] private float expandDistance;
        /// <summary>
        /// 展開にかかる時間
        /// </summary>
        [SerializeField] private float expandDuration;
        /// <summary>
        /// 展開後、攻め込むまでの待ち時間
        /// </summary>
        [SerializeField] private float idleRotateDuration;
        /// <summary>
        /// 移動時の加速度
        /// </summary>
        [SerializeField] private float acceleration;
        /// <summary>
        /// 移動スピード
        /// </summary>
        [SerializeField] private float moveSpeed;
        /// <summary>
        /// 召喚する弾の数
        /// </summary>
        [SerializeField] private int bulletNum;
        [SerializeField] private Transform projectilePrefab;
        [SerializeField] private AudioClip shotClip;
        [SerializeField] private bool isAutoShot;

        /// <summary>
        /// 弾を発射する方向
        /// </summary>
        private Vector3 forward;
        /// <summary>
        /// 現在の状態
        /// </summary>
        public States State { get; private set; }

        /// <summary>
        /// 召喚する弾の配列
        /// </summary>
        private EnemyProjectile[] bullets;
        private SpawnPool pool;

        private float tmpTime;
        private float rotateSpeedCur;
        private float moveSpeedCur;
        /// <summary>
        /// 展開開始時の距離
        /// </summary>
        private static float startDistance;

        private void Awake()
        {
            // The array length is fixed here from bulletNum; OnSpawned refills every slot on each
            // reuse from the pool.
            bullets = new EnemyProjectile[bulletNum];
        }

        /// <summary>
        /// 召喚直後の初期化処理
        /// </summary>
        private void OnSpawned(SpawnPool pool)
        {
            // The pool is kept for Clear, so Clear relies on OnSpawned having run first.
            this.pool = pool;
            var dir = Vector3.forward;
            for (int i = 0; i < bullets.Length; i++)
            {
                // Each bullet is parented to this transform so the spin in Update carries it
                // around, and it faces outward along dir, which Expand uses to place it.
                bullets[i] = Pool.EnemyAttacks.Spawn(projectilePrefab, transform.position + dir * startDistance, Quaternion.LookRotation(dir), transform).GetComponent<EnemyProjectile>();
                // Steps by 360/bulletNum degrees about Y, e.g. 4 bullets sit at 0, 90, 180 and 270
                // degrees.
                dir = Quaternion.Euler(0, (360f / bulletNum), 0) * dir;
                // The bullet is fired with bulletSpeed 0; its position is then driven by Expand
                // rather than by its own speed.
                bullets[i].bulletSpeed = 0;
                bullets[i].Shot();
            }

            // Per-spawn state is reset because pooled instances keep values from their previous
            // life.
            tmpTime = 0;
            rotateSpeedCur = 0;
            moveSpeedCur = 0;
            State = States.Expand;
        }

        private void Update()
        {
            // The spin applies in every state; after Expand, rotateSpeedCur stays at rotateSpeed
            // because nothing else changes it.
            transform.AddEulerAnglesY(rotateSpeedCur * Time.deltaTime);
            if (State == States.Expand)
            {
                Expand();
            }
            else if (State == States.IdleRotate)
            {
                IdleRotate();
            }
            else if (State == States.Move)
            {
                Move();
            }
        }

        /// <summary>
        /// 展開処理
        /// </summary>
        private void Expand()
        {
            tmpTime += Time.deltaTime;
            // tmpTime/expandDuration passes 1 on the last frame, but Mathf.Lerp clamps t, so the
            // spin ends at exactly rotateSpeed; e.g. expandDuration 0.5 at tmpTime 0.25 gives half
            // speed.
            rotateSpeedCur = Mathf.Lerp(0, rotateSpeed, tmpTime / expandDuration); 
            for (int i = 0; i < bullets.Length; i++)
            {
                // Bullets that are inactive or already detached from this ring are skipped, so
                // they are not pulled back into place.
                if (!bullets[i].gameObject.activeSelf || bullets[i].transform.parent != transform) continue;
                var distance = Mathf.Lerp(startDistance, expandDistance, tmpTime / expandDuration);
                // The offset follows the bullet's own forward, which turns with the parent, so
                // spacing is kept while the ring spins.
                bullets[i].transform.position = transform.position + bullets[i].transform.forward * distance;
            }
            if (tmpTime >= expandDuration)
            {
                // tmpTime restarts so IdleRotate measures its own wait.
                tmpTime = 0;
                State = States.IdleRotate;
            }
        }

        /// <summary>
        /// 硬直処理
        /// </summary>
        private void IdleRotate()
        {
            tmpTime += Time.deltaTime;
            if (tmpTime >= idleRotateDuration)
            {
                // tmpTime is not reset here, because neither Idle nor Move reads it.
                if (isAutoShot)
                {
                    Shot();
                }
                else
                {
                    State = States.Idle;
                }            
            }
        }

        /// <summary>
        /// 移動処理
        /// </summary>
        private void Move()
        {
            // Speed grows by acceleration per second up to moveSpeed times the player's enemy
            // bullet speed multiplier; e.g. acceleration 10, moveSpeed 5 and multiplier 1 reach
            // the cap in half a second.
            moveSpeedCur = Mathf.Clamp(moveSpeedCur + acceleration * Time.deltaTime, 0, moveSpeed * SingletonMonoBehaviour<PlayingManager>.Inst.Player.EnemyBulletSpeedMulti);
             // The movement is in world space along the direction fixed in Shot, so the ring's
             // spin does not bend its path.
             transform.Translate(forward * moveSpeedCur * Time.deltaTime, Space.World);
        }

        /// <summary>
        /// 展開中なので消えない
        /// </summary>
        /// <param name="isForce"></param>
        public void Clear(bool isForce)
        {
            // Without isForce, a ring already in Move is kept; in every other state it is cleared.
            if(!isForce && State == States.Move)
            {
                return;
            }
            foreach(var bullet in bullets)
            {
                // Only bullets still parented here are despawned; detached ones are left alone.
                if (bullet.transform.parent == transform)
                {
                    bullet.Despawn();
                }
            }

            // The pool despawn is skipped when the ring is already inactive.
            if (gameObject.activeSelf)
            {
                pool.Despawn(transform);
            }
        }

        /// <summary>
        /// 射撃処理
        /// </summary>
        public void Shot()
        {
            // The aim is flattened to the XZ plane before normalizing. If the player's center is
            // straight above or below, the vector normalizes to zero and Move does not travel.
            var dir = SingletonMonoBehaviour<PlayingManager>.Inst.Player.center.position - transform.position;
            dir.y = 0f;
            forward = dir.normalized;
            State = States.Move;
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(shotClip);
        }

        /// <summary>
        /// 弾の状態
        /// </summary>
        public enum States
        {
            /// <summary>
            /// 展開中
            /// </summary>
            Expand,
            /// <summary>
            /// 展開後、回転しながら待機中
            /// </summary>
            IdleRotate,
            /// <summary>
            /// 完全に停止中
            /// </summary>
            Idle,
            /// <summary>
            /// 攻め込んでいる
            /// </summary>
            Move,
        }
    }
}
