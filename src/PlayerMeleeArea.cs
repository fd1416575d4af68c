/*
 * A melee swing. StartPlay must be given the PlayerMelee used for hit callbacks; it starts a
 * coroutine that shows the cols one at a time over colOnDuration divided by speedMulti, in reverse
 * order when turned, and then, unless StopPlay stops it, despawns the area after lastWait. While
 * collisions are on, trigger callbacks deal damage once per target through Hit, and FixedUpdate
 * parries parriable objects inside a sector in front. Parried and damaged targets share
 * hittedGameObjects, so a target that has been parried is not then damaged.
 */
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
    public class PlayerMeleeArea : DamageSource
    {
        [SerializeField] private AudioClip normalClip = default;
        [SerializeField] private AudioClip criticalClip = default;
        [SerializeField] private GameObject normalEffect = default;
        [SerializeField] private GameObject criticalEffect = default;
        [SerializeField] private EffectDefine parryEffect = default;
        [SerializeField] private float parryAngleLimit = default;
        [SerializeField] private float colOnDuration = default;
        [SerializeField] private GameObject[] cols = default;
        [SerializeField] private ParticleSystem[] dashSlashEffects = default;
        [SerializeField] private Waiter lastWait = default;
        /// <summary>
        /// Holds at most three overlap results per physics step; any further parriable colliders
        /// are not seen in that step.
        /// </summary>
        private Collider[] parryCols = new Collider[3];

        /// <summary>
        /// Objects already parried during this swing; cleared in OnDisable so a pooled area starts
        /// empty.
        /// </summary>
        private readonly Dictionary<GameObject, bool> parrieds = new Dictionary<GameObject, bool>(2);
        private int parryAngleDir = default;
        private Coroutine playCoroutine = default;
        private Rigidbody rigid = default;
        private PlayerMelee playerMelee = default;

        public int DamageAdd { get; set; } = default;
        public bool IsTurn { get; private set; } = default;
        public int OnColPhase { get; private set; } = default;
        public bool IsEnemyOnlyCritical { get; set; } = default;
        public bool IsDashSlash { get; set; } = default;

        protected override void Awake()
        {
            base.Awake();

            rigid = GetComponent<Rigidbody>();
        }

        protected override void OnSpawned(SpawnPool pool)
        {
            base.OnSpawned(pool);

            IsEnemyOnlyCritical = false;
            IsDashSlash = false;
        }

        public void StartPlay(bool isTurn, float speedMulti, PlayerMelee playerMelee)
        {
            this.playerMelee = playerMelee;
            IsTurn = isTurn;

            // 左向きの場合はひっくり返さないとダメ
            if (transform.forward.x < 0)
            {
                IsTurn = !IsTurn;
            }

            playCoroutine = StartCoroutine(PlayDamageField(speedMulti));
        }

        protected IEnumerator PlayDamageField(float speedMulti)
        {
            // Each col stays on for an equal share of the time; for example, 0.3 s over 3 cols at
            // speedMulti 1.5 gives about 0.067 s each.
            var wait = new WaitForSeconds(colOnDuration / cols.Length / speedMulti);

            parryAngleDir = IsTurn ? 1 : -1;

            rigid.detectCollisions = true;

            // 全部表示すると時間差で実質当たり判定が広がってしまうため、一度全部消す
            foreach (var col in cols)
            {
                col.SetActive(false);
            }

            for (var i = 0; i < cols.Length; i++)
            {
                // The first two steps are phase 0 and the rest are phase 1.
                OnColPhase = i <= 1 ? 0 : 1;

                // 途中で当たり判定がひっくり返るので、方向を修正
                if (i == 2)
                {
                    parryAngleDir *= -1;
                }

                // Turned swings run the cols backwards; for example, with 4 cols, step 0 shows col
                // 3.
                var n = IsTurn ? (cols.Length - 1) - i : i;
                cols[n].SetActive(true);

                if (IsDashSlash)
                {
                    dashSlashEffects[n].Play();
                }

                yield return wait;

                cols[n].SetActive(false);
            }

            rigid.detectCollisions = false;

            // Collisions stop before lastWait, so the trailing wait only delays the despawn.
            yield return lastWait.Wait;

            // 自分で生成された扱い
            Despawn();
        }

        private void FixedUpdate()
        {
            if (!rigid.detectCollisions)
            {
                return;
            }

            // The search radius follows the area's x scale: 4 units at scale 1.
            var len = Physics.OverlapSphereNonAlloc(transform.position, 4f * transform.localScale.x, parryCols, LayerMasks.parriableMask);
            for (var i = 0; i < len; i++)
            {
                if (!parrieds.ContainsKey(parryCols[i].gameObject))
                {
                    var pos = parryCols[i].ClosestPoint(transform.position);
                    var angle = Vector3.SignedAngle(transform.forward, pos - transform.position, Vector3.up);

                    // Only a sector on one side of forward is parried: signed angles from 0 to
                    // parryAngleLimit when parryAngleDir is negative, and from -parryAngleLimit to
                    // 0 when it is positive.
                    if (parryAngleDir < 0 && (angle > parryAngleLimit || angle < 0))
                    {
                        continue;
                    }
                    else if (parryAngleDir > 0 && (angle < -parryAngleLimit || angle > 0))
                    {
                        continue;
                    }

                    // The object is marked before the distance check, so one rejected by that
                    // check is not tried again during this swing.
                    parrieds[parryCols[i].gameObject] = true;
                    var parriable = parryCols[i].GetComponent<ParriableCol>().parriable;

                    // 表面にあったらこっちの手前にいた時だけふせげるようにする
                    if (Vector3.Distance(transform.position, pos) > Vector3.Distance(transform.position, parriable.GetTarget().transform.position))
                    {
                        // This return ends the whole step, leaving any later overlap results to
                        // the next physics step.
                        return;
                    }

                    parriable.OnParry((pos - transform.position).normalized);
                    // Recording the parried target stops Hit from damaging it afterwards.
                    hittedGameObjects[parriable.GetTarget()] = true;

                    parryEffect.Play(pos, Vector3.forward);

                    if (parriable.needHitStop)
                    {
                        TimeManager.Inst.HitStop(Consts.parryHitStopDuration);
                    }

                    // Passes null because no AttackHitter is involved in a parry.
                    playerMelee.OnHit(null);
                }
            }
        }

        public void StopPlay()
        {
            this.StopCoroutineNullOK(playCoroutine);
            rigid.detectCollisions = false;
        }

        private void OnTriggerEnter(Collider other)
        {
            Hit(other);
        }

        /// <summary>
        /// Stay events catch targets that were already inside a col when it switched on;
        /// IsAlreadyHit keeps each of them to one hit.
        /// </summary>
        private void OnTriggerStay(Collider other)
        {
            Hit(other);
        }

        protected virtual void Hit(Collider other)
        {
            if (!other.TryGetComponent<AttackHitter>(out var hitter))
            {
                return;
            }

            if (!hitter.HasTargetOrBrakable())
            {
                return;
            }

            var gameObj = hitter.GetTargetOrBrakable();

            // 既に判定済みだったら処理無し
            if (IsAlreadyHit(gameObj))
            {
                return;
            }

            hittedGameObjects[gameObj] = true;

            // Dash slashes always use the critical sound and effect; enemy-only critical applies
            // them only to Enemy targets.
            if (IsDashSlash)
            {
                SetCriticalEffect();
            }
            else if (IsEnemyOnlyCritical && hitter.targetBase is Enemy)
            {
                SetCriticalEffect();
            }
            else
            {
                SetNormalEffect();
            }

            // The direction points from the struck object toward the area.
            hitter.ProcessHit(new HitInfo(other.ClosestPoint(transform.position), (transform.position - other.transform.position).normalized, hitter, this));
            playerMelee.OnHit(hitter);
        }

        private void SetNormalEffect()
        {
            effectSet.normalEffect.audio = normalClip;
            effectSet.normalEffect.effect = normalEffect;
        }

        private void SetCriticalEffect()
        {
            effectSet.normalEffect.audio = criticalClip;
            effectSet.normalEffect.effect = criticalEffect;
        }

        public override int GetDamage()
        {
            // For example, base 10, DamageAdd 3 and a multiplier of 1.5 give 19.5 before
            // Utils.CeilToInt.
            return Utils.CeilToInt((baseDamage + DamageAdd) * DamageMulti);
        }
        public override Vector3 GetDirection()
        {
            return transform.forward;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            parrieds.Clear();
        }
    }
}
