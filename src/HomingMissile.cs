/*
 * A targetable missile paired with an EnemyProjectile on the same object. After the base Update,
 * it ends itself when the projectile is gone, when existDuration runs out, or when the distance
 * rule allows; OnDead covers being destroyed. These endings run DeadProcess, which turns off the
 * hitter and triggers a MissileDead event through KdSubject.
 */
using UnityEngine;

namespace Alvimex
{

    /// <summary>
    /// ホーミングミサイルマネージャー
    /// </summary>
    public class HomingMissile : TargetObject
    {
        /// <summary>
        /// 自動消滅時のエフェクト
        /// </summary>
        [SerializeField] private EffectDefine autoKillEffect;
        /// <summary>
        /// 存在できる時間（秒）
        /// </summary>
        [SerializeField] public float existDuration;
        /// <summary>
        /// 距離制限による殺害が可能になるまでの存在時間（秒）
        /// </summary>
        [SerializeField] public float minExistDurationWhenKillDistance;
        /// <summary>
        /// プレイヤーに向いていなくても殺例距離に近づけば消えるか
        /// </summary>
        [SerializeField] private bool isAlwaysEnableDistanceKill;
        /// <summary>
        /// 殺害が始まる距離
        /// </summary>
        [SerializeField] private float killDistance;
        /// <summary>
        /// 現在の経過時間
        /// </summary>
        protected float tmpTime;

        protected EnemyProjectile enemyProjectile;

        protected override void Awake()
        {
            base.Awake();
            enemyProjectile = GetComponent<EnemyProjectile>();
        }

        private void OnEnable()
        {
            // The timer is reset and the hitter turned back on so a pooled missile starts fresh.
            tmpTime = 0f;
            ToggleHitter(true);
        }

        protected override void Update()
        {
            base.Update();

            //ミサイルが消えたらディアクティブにする
            if (enemyProjectile.IsDespawned())
            {
                // When the projectile was despawned elsewhere, Hp is zeroed and DeadProcess runs;
                // the IsDead check keeps later frames from repeating the event.
                if (!IsDead())
                {
                    Hp = 0;
                    DeadProcess();
                }

                return;
            }

            //時間で経過消滅
            tmpTime += Time.deltaTime;
            if (tmpTime >= existDuration)
            {
                AutoKill();
                // Returning here skips the distance check in the same frame, so AutoKill runs only
                // once.
                return;
            }

            //プレイヤーが来たら消滅
            if (IsDistanceKillEnabled())
            {
                AutoKill();
            }
        }

        private bool IsDistanceKillEnabled()
        {
            //距離制限殺例が無効
            if (killDistance <= 0f) return false;
            //距離制限殺例が有効になるまでの時間内は無効
            if (tmpTime < minExistDurationWhenKillDistance) return false;
            //ダッシュ無敵時間は発動しない
            if (player.IsDashInvinsible()) return false;
            //距離が長い
            if (Vector3.Distance(transform.position, player.center.position) > killDistance) return false;

            // Without isAlwaysEnableDistanceKill, a nearby missile vanishes only while the player
            // is invincible outside a dash; e.g. killDistance 2 with the player 1.5 away is close
            // enough.
            return isAlwaysEnableDistanceKill || player.IsInvincible();
        }

        /// <summary>
        /// 自動で消滅する
        /// </summary>
        protected virtual void AutoKill()
        {
            Hp = 0;
            // It plays autoKillEffect rather than deadEffect. The method is virtual, so subclasses
            // can change how the missile ends.
            autoKillEffect.Play(transform.position, transform.forward);
            enemyProjectile.Despawn();
            DeadProcess();
        }

        protected override void OnDead()
        {
            DeadProcess();
            deadEffect.Play(transform.position, transform.forward);
            // The projectile is despawned only while still active; a kill by the Knife source also
            // triggers a hit stop.
            if (gameObject.activeSelf)
            {
                enemyProjectile.Despawn();
            }

            if (HasDamageSourceFlag(DamageSourceFlags.Knife))
            {
                SingletonMonoBehaviour<TimeManager>.Inst.HitStop(Consts.objectDeadHitStopDuration);
            }
        }

        private void DeadProcess()
        {
            ToggleHitter(false);
            KdSubject.Trigger<TargetEventData>(new TargetEventData(TargetEventTypes.MissileDead, this));
        }
    }
}
