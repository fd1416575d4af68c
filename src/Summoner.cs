/*
 * Runs a summoner enemy through Init, Idle, Charge and Shot states, with a mid-boss variant. Idle
 * waits, and Charge shows the charge effect and light for chargeTime. Shot plays the attack
 * animation, whose "Fire" Spine event spawns one aimed bullet or, for the mid boss, starts a
 * volley that alternates high-summon bullets sent to chosen room positions with aimed bullets.
 * While the mid boss idles, an absorb barrier turns most incoming damage into healing. Dead_Enter
 * hides the effects, throws off pieces and stops any running volley.
 */
using System.Collections;
using DG.Tweening;
using PathologicalGames;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AI;

namespace Alvimex
{
    public class Summoner : Enemy
    {
        #region -
        [SerializeField]
        private Transform bulletPrefab;
        [SerializeField]
        private Transform shotPoint;
        [SerializeField]
        private Transform chargeParent;
        [SerializeField]
        private LightEffect chargeLight;
        [SerializeField]
        private AudioClip shotClip;
        [SerializeField]
        private AudioClip chargeClip;
        [SerializeField]
        private float idleTime;
        [SerializeField]
        private float chargeTime = 1.5f;
        [SerializeField]
        private BlownObject blowObjectPrefab;
        [SerializeField]
        private Sprite[] blowSprites;
        [SerializeField]
        private float deadForce = 20f;
        [SerializeField]
        private float deadImpactFallOff = 5f;
        [SerializeField]
        private float bulletSpeed = 3f;

        [SerializeField]
        private bool isMidBoss;
        [SerializeField]
        private float highSummonBulletSpeed = 10f;

        [SerializeField]
        private ParticleSystem chargeEffectPrefab;
        [SerializeField, Header("MidBoss")]
        private GameObject absorbBarrier;
        [SerializeField]
        private ParticleSystem barrierHitEffect;

        [SerializeField]
        private EffectDefine recoveryEffect;

        // ハイサモン
        [SerializeField]
        private Transform highSummonBulletPrefab;

        [SerializeField]
        private ParticleSystem[] muzzleFlashes;
        [SerializeField]
        private int summonBulletNum;
        [SerializeField]
        private float highSummonDistance;
        [SerializeField]
        private Waiter midBossShottingWait;
        [SerializeField]
        private Waiter midBossBulletInterval;


        #endregion
        /// <summary>
        /// A per-instance copy of the orb material, so changing its emission does not touch the
        /// shared original.
        /// </summary>
        private Material orbMaterial;
        /// <summary>
        /// A random offset in seconds added to idleTime, rolled only for the normal summoner.
        /// </summary>
        private float addIdleTime;

        private Coroutine midBossShotCoroutine;
        /// <summary>
        /// Landing points of the current volley's high-summon bullets, kept so GetDestination can
        /// space new ones apart.
        /// </summary>
        private Vector3[] destinations;
        private ParticleSystem chargeEffect;
        private Vector3 absorbScale;

        /// <summary>
        /// Copying originalMaterial before assigning it to the orb slot means emission power 5
        /// affects only this enemy. The OnEvent subscription must exist before the first attack,
        /// because bullets are fired only from its "Fire" event.
        /// </summary>
        private IEnumerator Init_Enter()
        {
            orbMaterial = new Material(originalMaterial);
            skAnim.SetSlotMaterial("Weapon_Orb", orbMaterial);
            orbMaterial.SetFloat(Consts.emissionPowerId, 5);
            skAnim.SetSkinAndApply(skAnim.skeleton.Data.FindSkin(isMidBoss ? "Lv2" : "Lv1"));
            skAnim.AnimationState.Event += OnEvent;

            // 中ボスの場合は最初に落下してくる処理
            if (isMidBoss)
            {
                if (GameManager.Inst.IsEasy())
                {
                    // Easy mode removes two shots from the volley, once per Init.
                    summonBulletNum -= 2;
                }
                absorbScale = absorbBarrier.transform.localScale;
                // The skeleton is at half scale for the first frame of the drop animation, then at
                // 1.5 until the animation completes.
                skAnim.transform.localScale = Vector3.one * 0.5f;
                var t = skAnim.AnimationState.SetAnimation(0, "MidBossInit", false);
                yield return null;
                skAnim.transform.localScale = Vector3.one * 1.5f;
                yield return new WaitUntil(() => t.IsComplete);
            }
            FaceToPlayer();
            FacingMode = FacingMode.Pos;
            fsm.ChangeState(EnemyStates.Idle);
        }
        private void Idle_Enter()
        {
            // Entering Idle raises the barrier. The Pulse weak flag is what IsAbsorbedOn checks,
            // so damage absorption is on until Idle_Exit clears it.
            if (isMidBoss)
            {
                absorbBarrier.SetActive(true);
                absorbBarrier.transform.localScale = Vector3.zero;
                absorbBarrier.transform.DOScale(absorbScale, 0.5f).SetLink(gameObject).SetEase(Ease.OutBack);
                weakFlag |= DamageSourceFlags.Pulse;
                IsIgnoreBitkunTarget = true;
                guardLevel = GuardLevels.NoPenetrate;
                // One slot per high-summon bullet, and those fire on even indexes. For example, 6
                // shots give 3 slots, filled at i = 0, 2 and 4.
                destinations = new Vector3[summonBulletNum / 2];
                // AddAnimation queues Idle after the current track-0 animation instead of cutting
                // it off.
                skAnim.AnimationState.AddAnimation(0, "Idle", true, 0);
            }
            else
            {
                addIdleTime = Random.Range(-0.5f, 0.5f);
                skAnim.AnimationState.SetAnimation(0, "Idle", true);
            }
        }
        private void Idle_Update()
        {
            // With idleTime 2 and an offset of -0.3, the summoner leaves Idle after 1.7 s. The mid
            // boss never rolls an offset, so it uses the field's value, which stays 0.
            if (fsm.tmpTime >= idleTime + addIdleTime)
            {
                fsm.ChangeState(EnemyStates.Charge);
            }
        }
        private void Idle_Exit()
        {
            if (isMidBoss)
            {
                // The barrier shrinks over 0.5 s and is deactivated only when that tween
                // completes. SetLink ties the tween to this object's lifetime.
                absorbBarrier.transform.DOScale(Vector3.zero, 0.5f).SetLink(gameObject).SetEase(Ease.OutBack).onComplete = () =>
                {
                    absorbBarrier.SetActive(false);
                };
                weakFlag &= ~DamageSourceFlags.Pulse;
                IsIgnoreBitkunTarget = false;
                guardLevel = GuardLevels.Enemy;
            }
        }

        private void Charge_Enter()
        {
            // A new charge effect is instantiated on each charge. The reference is kept so
            // Charge_Update can stop it and Dead_Enter can hide it.
            chargeEffect = Instantiate(chargeEffectPrefab, chargeParent);
            chargeEffect.Play();
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(chargeClip, 1f, 1f);
            chargeLight.ManualStart(0, -1f);
            skAnim.AnimationState.SetAnimation(0, "AttackIdle", true);
        }
        private void Charge_Update()
        {
            // No bullet is spawned here. The Shot state's Attack animation fires them through its
            // "Fire" event.
            if (fsm.tmpTime >= chargeTime)
            {
                chargeEffect.Stop();
                chargeLight.ManualStart(1, -1f);
                fsm.ChangeState(EnemyStates.Shot);
            }
        }
        private IEnumerator Shot_Enter()
        {
            var t = skAnim.AnimationState.SetAnimation(0, "Attack", false);

            if (isMidBoss)
            {
                // The mid boss returns to Idle after the midBossShottingWait wait, independent of
                // the volley coroutine started by the "Fire" event.
                yield return midBossShottingWait.Wait;
            }
            else
            {
                yield return new WaitUntil(() => t.IsComplete);
            }
            fsm.ChangeState(EnemyStates.Idle);
        }
        private void Shot()
        {
            var shotPoint = this.shotPoint.position;

            var bullet = Pool.EnemyAttacks.Spawn(bulletPrefab);
            // The spawn position is shotPoint's world position passed through GetCameraPoint at
            // the default Y plane. The bullet then faces the player's center.
            bullet.position = shotPoint.GetCameraPoint(Consts.defaultYPlane);
            bullet.forward = player.center.position - bullet.position;
            var en = bullet.GetComponent<EnemyProjectile>();
            en.bulletSpeed = bulletSpeed;
            en.Shot();
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(shotClip, 1f, 1f);
        }
        private IEnumerator MidBossShot()
        {
            // Even indexes fire high-summon bullets with the first muzzle flash, and odd indexes
            // fire aimed bullets through Shot with the second. midBossBulletInterval separates
            // each shot.
            for (int i = 0; i < summonBulletNum; i++)
            {
                muzzleFlashes[i % 2].Play();
                if (i % 2 == 0)
                {
                    // ハイサモン
                    var highBullet = Pool.EnemyAttacks.Spawn(highSummonBulletPrefab, shotPoint.position, Quaternion.identity);
                    var en = highBullet.GetComponent<HighSummonBullet>();
                    en.Destination = GetDestination(i / 2);
                    en.bulletSpeed = highSummonBulletSpeed;
                    // Stored after GetDestination so later destinations in this volley keep their
                    // distance from it.
                    destinations[i / 2] = en.Destination;
                    en.Shot();
                    SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(shotClip, 1f, Random.Range(0.8f, 1.2f));
                }
                else
                {
                    Shot();
                }
                yield return midBossBulletInterval.Wait;
            }
        }
        private Vector3 GetDestination(int index)
        {
            // Tries up to 100 random room positions. It rejects any closer than highSummonDistance
            // to the summoner or to the first index destinations already chosen. If every try
            // fails, it returns a random position without any check.
            for (int i = 0; i < 100; i++)
            {
                var destination = PlayingManager.Inst.Room.GetRandomRoomPos(0f);
                if (Vector3.Distance(destination, transform.position) < highSummonDistance)
                {
                    continue;
                }

                var isOk = true;
                for (int j = 0; j < index; j++)
                {
                    if (Vector3.Distance(destination, destinations[j]) < highSummonDistance)
                    {
                        isOk = false;
                        break;
                    }
                }
                if (isOk)
                {
                    return destination;
                }
            }
            return PlayingManager.Inst.Room.GetRandomRoomPos(0f);
        }

        protected override int CalcDamage(HitInfo hitInfo)
        {
            var damage = base.CalcDamage(hitInfo);
            // While absorbing, damage not flagged Melee or BarrierPenetrate is negated, so
            // OnDamage treats it as recovery. For example, 12 becomes -12.
            if (IsAbsorbedOn() && !HasDamageSourceFlag(DamageSourceFlags.Melee) && !HasDamageSourceFlag(DamageSourceFlags.BarrierPenetrate))
            {
                damage *= -1;
            }
            return damage;
        }
        private bool IsAbsorbedOn()
        {
            return weakFlag.HasFlag(DamageSourceFlags.Pulse);
        }

        protected override void OnDamage(HitInfo hitInfo, int damage)
        {
            // Zero or negative damage skips the base damage handling. A living summoner plays the
            // barrier-hit and recovery effects and queues a recovery entry with the positive
            // amount, so -12 queues 12.
            if (damage > 0)
            {
                base.OnDamage(hitInfo, damage);
            }
            else
            {
                if (IsDead())
                {
                    return;
                }
                barrierHitEffect.Play();
                recoveryEffect.Play(transform.position - Vector3.forward, Vector3.forward, 1f, 1f);
                damageInfoQueue.Enqueue(new DamageInfo { val = -damage, isRecover = true, isBlink = true });

            }
        }


        #region Dead=========================================
        private void Dead_Enter()
        {
            // Null-checked because the barrier is configured only for the mid boss.
            if (absorbBarrier != null)
            {
                absorbBarrier.SetActive(false);
            }
            chargeLight.gameObject.SetActive(false);
            if (chargeEffect != null)
            {
                chargeEffect.gameObject.SetActive(false);
            }
            if (isMidBoss)
            {
                foreach (var effect in muzzleFlashes)
                {
                    effect.gameObject.SetActive(false);
                }
            }

            skAnim.AnimationState.SetAnimation(0, "Dead", false);
            skAnim.AnimationState.SetEmptyAnimation(1, 0);

            // The mid boss throws two pieces using blowSprites[0] and [1], and the second passes 2
            // as Blow's last argument. The normal summoner throws one. Each piece copies the
            // skeleton's current scale.
            var blowNum = isMidBoss ? 2 : 1;
            for (int i = 0; i < blowNum; i++)
            {
                var blow = Instantiate(blowObjectPrefab, center.position, Quaternion.identity, transform.parent);
                blow.Blow(blowSprites[i], GetDamageDir(), i == 1 ? 2 : 1);
                blow.transform.localScale = skAnim.transform.localScale;
            }
            // Stops any running mid-boss volley so no bullets are fired after death.
            MyExtensions.StopCoroutineNullOK(this, midBossShotCoroutine);
        }
        private void OnEvent(TrackEntry trackEntry, Spine.Event e)
        {
            // On the DeadBlow event, the body is pushed along the damage direction with deadForce,
            // fading by deadImpactFallOff.
            if (e.Data.Name == "DeadBlow")
            {
                Controller.ImpactFalloff = deadImpactFallOff;
                Controller.Impact(GetDamageDir(), deadForce);
            }
            else
            if (e.Data.Name == "Fire")
            {
                if (isMidBoss)
                {
                    // The coroutine handle is kept so Dead_Enter can stop the volley.
                    midBossShotCoroutine = StartCoroutine(MidBossShot());
                }
                else
                {
                    Shot();
                }
            }
        }

        #endregion
    }

}
