/*
 * Turns hits on a reflecting spear into reflected bullets. Shield-cancel sources invoke
 * OnStrongHit, while penetrating, melee and damage-area sources are ignored. Any other hit plays
 * the reflect effect and fires a fast enemy bullet from the hit point at reflectSpeed. The bullet
 * goes back along the incoming projectile's path, or along the hit normal if the source is not a
 * projectile. It is redirected for player auto bullets.
 */
using PathologicalGames;
using UnityEngine;
using UnityEngine.Events;


namespace Alvimex
{
    public class ReflectSpear : TargetBase
    {
        public Transform rotator;
        [SerializeField]
        private float fixAngle = 10;
        [SerializeField]
        private Transform speedBulletPrefab;
        [SerializeField]
        private float reflectSpeed = 20;
        [SerializeField]
        private EffectDefine reflectEffect;
        [SerializeField]
        private AudioClip strongHitClip;

        public Parriable parriable;

        public UnityAction<Vector3> OnStrongHit { get; set; }

        protected override void OnNoDamage(HitInfo hitInfo)
        {
            // base.OnNoDamage runs only in this branch, and only when the source is a ray
            // projectile.
            if (HasDamageSourceFlag(DamageSourceFlags.ShieldAndReflectCancel))
            {
                if (hitInfo.source.TryGetComponent<RayProjectile>(out var rayProjectile))
                {
                    SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(strongHitClip, 1f, 1f);
                    base.OnNoDamage(hitInfo);
                }
                OnStrongHit?.Invoke(-hitInfo.normal);
                return;
            }
            else
            if (HasDamageSourceFlag(DamageSourceFlags.ShieldAndReflectPenetrate))
            {
                return;
            }
            else
            if (HasDamageSourceFlag(DamageSourceFlags.Melee))
            {
                return;
            }
            else
            if (hitInfo.source is DamageArea)
            {
                return;
            }
            reflectEffect.Play();
            var shotDir = hitInfo.source.GetComponent<RayProjectile>();
            Vector3 bulletDir;
            if (shotDir != null)
            {
                // Reverses the projectile's travel direction so the bullet returns the way it
                // came.
                bulletDir = -shotDir.GetDirection();
            }
            else
            {
                bulletDir = hitInfo.normal;
            }

            if (hitInfo.HasDamageFlag(DamageSourceFlags.PlayerAutoBullet))
            {
                bulletDir = GetAutoBulletDir(bulletDir);
            }
            else
            {
                // ジャストパリィでは、弾の方向に跳ね返る感じしたが、キャラクターに向かって跳ね返る感じのほうが良いとの意見があったので、プレイヤーから一定角度以内の場合はプレイヤー方向に跳ね返るようにしてみた。
                var targetDir = PlayingManager.Inst.Player.center.position - hitInfo.pos;
                // With fixAngle 10, a reflection 8 degrees off the line to the player snaps onto
                // that line. One 15 degrees off keeps its own direction.
                if (Vector3.Angle(bulletDir, targetDir) <= fixAngle)
                {
                    bulletDir = targetDir;
                }

                // Flattened to the horizontal plane after any snap, so only auto-bullet directions
                // keep a vertical part.
                bulletDir.y = 0;
            }
            var shotPos = hitInfo.pos;
            // The spawn height is fixed at Consts.defaultYPlaneLow wherever the hit landed.
            shotPos.y = Consts.defaultYPlaneLow;
            var bullet = Pool.EnemyAttacks.Spawn(speedBulletPrefab, shotPos, Quaternion.LookRotation(bulletDir));
            var en = bullet.GetComponent<EnemyProjectile>();
            en.bulletSpeed = reflectSpeed;
            en.Shot();
        }

        private Vector3 GetAutoBulletDir(Vector3 dir)
        {
            dir.y = 0;
            Vector3 normalizedDirection = new Vector3(dir.x, 0f, dir.z).normalized;
            // At 90 degrees the cosine is near zero and the sine is 1, so the returned vector
            // points almost straight up with a vanishing horizontal part.
            float angleInRadians = 90 * Mathf.Deg2Rad;
            float cosAngle = Mathf.Cos(angleInRadians);
            float sinAngle = Mathf.Sin(angleInRadians);
            return new Vector3(
                normalizedDirection.x * cosAngle,
                sinAngle,
                normalizedDirection.z * cosAngle
            );
        }

        protected override bool IsEnableNoDamage()
        {
            return true;
        }
    }
}
