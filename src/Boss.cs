/*
 * Base class for bosses built on Enemy. Awake stores the stage number as BossId and decides
 * whether the boss is strong. For a strong boss it scales HP, then calls the SetEasy or SetStrong
 * hook. On death the generic effects are replaced by a boss sequence: a looping "Deading"
 * animation, room notification and a destroy effect. Small explosions, white lines and a final
 * explosion follow only when IsSelfPlayExplosion returns true. NextFsm picks attack states with a
 * weighting that favours states not picked recently. Effect points are found by child name.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

namespace Alvimex
{
    public class Boss : Enemy
    {
        [SerializeField]
        private GameObject deadSmoke = default;
        /// <summary>
        /// Objects that PlayLastExplosion reparents, activates and flings outward from the boss.
        /// </summary>
        [SerializeField]
        protected BlownObject[] blownObjects = default;
        /// <summary>
        /// When set, NextFsm always enters EnemyStates.Repeat instead of choosing from
        /// nextStateList.
        /// </summary>
        [SerializeField]
        protected bool isRepeatState = default;
        [SerializeField]
        protected EnemyStates repeatState = default;
        [SerializeField]
        protected float repeatDelay = default;

        [SerializeField]
        public bool debugIsStrong;
        [SerializeField]
        public bool debugSkipInit;

        public string BossId { get; protected set; }

        //ボスが強敵であるかを表す
        public bool IsStrong { get; protected set; }

        protected BossRoom room;

        protected float deadLastExplosionScale = 2f;
        protected string deadAnimName = "Dead";

        /// <summary>
        /// Pool of candidate next states; duplicates act as extra weight (see NextFsm).
        /// </summary>
        protected List<EnemyStates> nextStateList;
        protected EnemyStates[] states;

        protected Tweener deadShake = default;

        protected override void Awake()
        {
            base.Awake();
            this.BossId = SingletonMonoBehaviour<GameManager>.Inst.StageNo.ToString();
            this.IsStrong = StageStatus.Current.IsStrongBoss();

            if (this.IsStrong)
            {
                // For example, maxHp 1000 with a multiplier of 1.5 becomes 1500; the int cast
                // drops any fraction.
                this.maxHp = (int)(this.maxHp * Consts.strongBossHpMulti);
                this.Hp = this.maxHp;
            }

            skAnim.AnimationState.Event += OnAnimationEvent;
            // Easy mode wins: a strong boss on easy gets SetEasy, never SetStrong, but keeps
            // IsStrong and the scaled HP. IsReallyStrong applies the same rule.
            if (SingletonMonoBehaviour<GameManager>.Inst.IsEasy())
            {
                SetEasy();
            }
            else if (this.IsStrong)
            {
                SetStrong();
            }
            this.IsDisabledEnemyMark = true;
        }

        protected virtual void SetStrong()
        {

        }

        protected virtual void SetEasy()
        {

        }

        protected override void Start()
        {
            // The cast throws InvalidCastException if the current room is not a BossRoom.
            this.room = (BossRoom)SingletonMonoBehaviour<PlayingManager>.Inst.Room;
            base.Start();
        }

        protected virtual void OnAnimationEvent(TrackEntry trackEntry, Spine.Event e)
        {

        }

        protected override void PlayDeadEffect()
        {
            return; // ボス独自の演出に任せるため、何もしない
        }

        protected override float GetDeadHitStopDuration()
        {
            return 0f;
        }

        protected override void OnDead()
        {
            base.OnDead();
            // "Deading" loops on track 0 until PlayLastExplosion replaces it with deadAnimName.
            skAnim.AnimationState.SetAnimation(0, "Deading", true);

            StartCoroutine(BossDeadCoroutine());
        }

        /// <summary>爆発演出コルチーン</summary>
        private IEnumerator BossDeadCoroutine()
        {
            //死亡演出の前に後処理しておく必要があるもの
            room?.OnBossDead(this);

            AssetManager.GetEffects().bossDestoryEffect.Play(
                this.transform.Find("BossDeadEffectPoint").position,
                Vector3.forward, 1f, 1f
            );

            // With the base default of false, the coroutine stops after the destroy effect. The
            // later stages then run only through the public PlaySmallExplosions, PlayWhiteLines
            // and PlayLastExplosion methods.
            if (IsSelfPlayExplosion()) {
                yield return new WaitForSeconds(0.5f);
                yield return StartCoroutine(SmallExplosionsCoroutine());
                yield return StartCoroutine(WhiteLinesCoroutine());
                PlayLastExplosion();
            }
        }

        /// <summary>連続下爆発コルーチン</summary>
        private IEnumerator SmallExplosionsCoroutine(float duration = 3.2f)
        {
            // Eight blasts are spaced evenly; the default 3.2 s gives 0.4 s between them.
            float explodeCooldown = duration / 8f;

            // 小爆発
            {
                // 激しく揺らす
                deadShake =
                    skAnim.transform.DOShakePosition(1f, 0.1f, 50, 90)
                    .SetLoops(-1)
                    .SetLink(gameObject);

                // 連続爆発
                int volume = SingletonMonoBehaviour<GameManager>.Inst.IsVirtualBossBattle() ? 0 : 1;
                // The shake started above loops forever (-1) and is killed only in
                // PlayLastExplosion, so it outlives this coroutine.
                for (int i = 0; i < 8; i++)
                {
                    float pitch = UnityEngine.Random.Range(0.8f, 1.2f);
                    // Volume 0 mutes the blasts in a virtual boss battle, and pitch varies from
                    // 0.8 to 1.2. The index i % 8 needs at least eight children under
                    // "DeadExplosions".
                    AssetManager.GetEffects().bossSmallExplosion.Play(
                        this.transform.Find("DeadExplosions").GetChild(i % 8).position,
                        Vector3.forward, volume, pitch
                    );
                    yield return new WaitForSeconds(explodeCooldown);
                }
            }
        }

        public void PlaySmallExplosions(float duration)
        {
            StartCoroutine(SmallExplosionsCoroutine(duration));
        }

        /// <summary>白線爆発&アフターバーンコルーチン</summary>
        private IEnumerator WhiteLinesCoroutine(float duration = 1.8f)
        {
            this.transform.Find("BossDestroyLightning").gameObject.SetActive(true);

            // 白線が各エフェクトの順に爆発する
            var lines = this.transform.Find("WhiteLines");
            // 0.2 s is removed before dividing: the default 1.8 gives 1.6 / 6 ≈ 0.27 s per line.
            // "WhiteLines" needs at least six children.
            duration -= 0.2f;
            float lineCooldown = duration / 6f;
            for (int i = 0; i < 6; i++)
            {
                lines.GetChild(i).gameObject.SetActive(true);
                yield return new WaitForSeconds(lineCooldown);
            }
        }

        public void PlayWhiteLines(float duration)
        {
            StartCoroutine(WhiteLinesCoroutine(duration));
        }

        public void PlayDestroySpeedline()
        {
            this.transform.Find("BossDestroySpeedline").gameObject.SetActive(true);
        }

        /// <summary>最後の大爆発</summary>
        public virtual void PlayLastExplosion()
        {
            // 白線が消える
            deadShake.Kill(false);
            var lines = this.transform.Find("WhiteLines");

            if (lines != null)
            {
                lines.gameObject.SetActive(false);
            }

            // 大爆発
            var bossLastExplosion = AssetManager.GetEffects().bossLastExplosion;
            // The spawned effect is scaled uniformly by deadLastExplosionScale (2 unless a
            // subclass changes it).
            bossLastExplosion.Play(
                this.transform.Find("LastExplosion").position,
                Vector3.forward, 1f, 1f
            ).transform.localScale = Vector3.one * deadLastExplosionScale;

            if (this.deadSmoke != null)
            {
                deadSmoke.SetActive(true);
            }

            // The one-shot dead animation replaces the "Deading" loop on track 0.
            skAnim.AnimationState.SetAnimation(0, deadAnimName, false);

            BlowObjects();
        }

        protected virtual void BlowObjects()
        {
            if (blownObjects == null) return;

            this.InvokeDelayFrame(1, () =>
            {
                foreach (var blownObject in blownObjects)
                {
                    // Only the horizontal offset counts, so debris flies flat. An object directly
                    // above the boss gets a zero vector, and normalized keeps it zero.
                    var diff = blownObject.transform.position - this.transform.position;
                    diff.y = 0;

                    // Moving the object to the boss's parent before activating it detaches it from
                    // the boss's transform.
                    blownObject.transform.parent = this.transform.parent;
                    blownObject.gameObject.SetActive(true);
                    blownObject.Blow(diff.normalized);
                }
            });
        }

        /// <summary>
        /// Empties tracks 1 through max inclusive with no mix, leaving track 0; max 3 clears tracks
        /// 1, 2 and 3.
        /// </summary>
        protected void SetEmptyAnimations(int max)
        {
            for (int i = 1; i <= max; i++)
            {
                skAnim.AnimationState.SetEmptyAnimation(i, 0);
            }
        }

        protected virtual void NextFsm()
        {
            if (isRepeatState)
            {
                fsm.ChangeState(EnemyStates.Repeat);
            }
            else
            {
                // The chosen state is removed and every other state is re-added, so it can't
                // repeat next time while unchosen states gain weight. Example: [A,B,C] picks B,
                // giving [A,C,A,C]. Picking A next gives [C,C,B,C].
                var next = nextStateList.PickRandom();
                nextStateList.RemoveAll(s => s == next);
                foreach (var state in states)
                {
                    if (state != next)
                    {
                        nextStateList.Add(state);
                    }
                }

                fsm.ChangeState(next);
            }
        }

        protected override void DeadDarken()
        {
            //ボス死亡演出により、こちらの演出は不適用
            return;
        }

        protected float GetInitCameraMoveDelay()
        {
            return 1f;
        }

        public virtual float GetInitCameraStayDuration()
        {
            return 1f;
        }

        protected virtual bool IsSelfPlayExplosion()
        {
            return false;
        }

        /// <summary>
        /// True only for a strong boss outside easy mode, matching the hook choice made in Awake.
        /// </summary>
        protected bool IsReallyStrong()
        {
            return this.IsStrong && !SingletonMonoBehaviour<GameManager>.Inst.IsEasy();
        }

        /// <summary>
        /// Init skipping depends only on the serialized debug flag.
        /// </summary>
        protected bool IsSkipInit()
        {
            return this.debugSkipInit;
        }
    }
}
