/*
 * Drives a volcano enemy that lobs bullets onto ground patterns around itself and blocks most
 * damage with a barrier. After attackDelay it alternates between Shot and Idle, waiting cooldown
 * in Idle. Each Shot launches every bullet from one point on a 60-degree parabola to landing
 * points on a circle; the strong variant uses a circle, triangle or X, growing each volley.
 * CalcDamage zeroes enemy attacks and any hit without BarrierPenetrate. Animations are layered on
 * Spine tracks 0 to 4, and Dead_Enter empties tracks 1 to 4.
 */
using System.Collections;
using Spine;
using UnityEngine;
using UnityEngine.AI;

namespace Alvimex
{
    public class Volcano : Enemy
    {
        /// <summary>
        /// Unit diagonals in the XZ plane, each component about 0.707, used for the X arms and two
        /// triangle corners.
        /// </summary>
        static readonly Vector3[] xDirs =
        {
            new Vector3(1, 0,  1).normalized,
            new Vector3(1, 0, -1).normalized,
            new Vector3(-1, 0, 1).normalized,
            new Vector3(-1, 0,-1).normalized,
        };

        [SerializeField]
        private float attackDelay;
        [SerializeField]
        private float cooldown;
        [SerializeField]
        private float strongCooldown;
        [SerializeField]
        private AudioClip shotClip;
        [SerializeField]
        private AudioClip barrierClip;
        [SerializeField]
        private Transform bulletPrefab;
        [SerializeField]
        private Transform shotPoint;
        [SerializeField]
        private Transform circleRegionPrefab;
        [SerializeField]
        private bool isStrong;
        [SerializeField]
        private int bulletNum;
        [SerializeField]
        private float maxRadius;
        [SerializeField]
        private float minRadius;
        [SerializeField]
        private float radiusAdd;
        [SerializeField]
        private float deadForce = 20f;
        [SerializeField]
        private float deadImpactFallOff = 5f;
        [SerializeField]
        private GameObject holeLight;
        [SerializeField]
        private Transform hitEffectPrefab;

        Vector3[] triangles;
        private Vector3 shotPos;
        /// <summary>
        /// The strong variant's pattern index: 0 is a circle, 1 a triangle and 2 an X.
        /// </summary>
        private int shotState;
        private float radius;
        /// <summary>
        /// For the strong variant, strongCooldown replaces cooldown once here. The first volley's
        /// radius starts at minRadius.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (isStrong)
            {
                cooldown = strongCooldown;
            }
            radius = minRadius;
        }

        private IEnumerator Init_Enter()
        {
            skAnim.SetSkinAndApply(skAnim.skeleton.Data.FindSkin(isStrong ? "Lv2" : "Lv1"));
            skAnim.AnimationState.SetAnimation(0, "Idle", false);
            skAnim.AnimationState.SetAnimation(2, "Barrier", true);
            holeLight.SetActive(true);
            // The first volley comes attackDelay after Init rather than after cooldown.
            yield return new WaitForSeconds(attackDelay);
            fsm.ChangeState(EnemyStates.Shot);
        }
        private void Idle_Update()
        {
            if (fsm.tmpTime >= cooldown)
            {
                fsm.ChangeState(EnemyStates.Shot);
            }
        }
        private void Shot_Enter()
        {
            // Every bullet of a volley starts from this one point; only their landing points
            // differ.
            shotPos = shotPoint.position.GetCameraPoint(1.7f);

            skAnim.AnimationState.SetAnimation(1, "Shot", false);

            SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(shotClip, 1f, 1f);
            SingletonMonoBehaviour<CameraManager>.Inst.Shake(ShakeType.Low);
            // 円形
            if (isStrong)
            {
                if (shotState == 0)
                {
                    ShotCircle(radius);
                }
                else
                if (shotState == 1)
                {
                    ShotTriangle(radius);
                }
                else
                {
                    ShotBatsu(radius);
                }
            }
            else
            {
                ShotCircle(radius);
            }

            // With minRadius 2, radiusAdd 1 and maxRadius 4, volleys land at radius 2, 3 and 4.
            // The next value, 5, exceeds 4, so the radius resets to 2 and the strong variant moves
            // to the next pattern.
            radius += radiusAdd;

            if (radius > maxRadius)
            {
                radius = minRadius;
                shotState = (shotState + 1) % 3;
            }

            // Shot finishes within this enter call, and Idle then waits cooldown before the next
            // volley.
            fsm.ChangeState(EnemyStates.Idle);
        }

        private void ShotCircle(float radius)
        {
            var shotDirection = Vector3.forward;
            // Starts at +Z and rotates by 360 / bulletNum per bullet, so 8 bullets land 45 degrees
            // apart.
            for (int i = 0; i < bulletNum; i++)
            {
                var pos = transform.GetXZPosition() + shotDirection * radius;
                SpawnBullet(pos);
                // 360度を分割した場合の角度を加算
                shotDirection = Quaternion.Euler(0, 360f / bulletNum, 0) * shotDirection;
            }
        }
        private void SpawnBullet(Vector3 pos)
        {
            var t = Pool.EnemyAttacks.Spawn(bulletPrefab, shotPos, Quaternion.identity);
            var en = t.GetComponent<EnemyProjectile>();
            // A ray cast down from 0.1 above the landing point, 0.3 long, checks for ground. Only
            // then is a circle region marker spawned and attached to the bullet.
            if (Physics.Raycast(pos + Vector3.up * 0.1f, Vector3.down, 0.3f, LayerMasks.groundMask))
            {
                var regionTransform = Pool.Effects.Spawn(circleRegionPrefab, pos, Quaternion.identity);
                en.CircleRegion = regionTransform;
            }
            en.Shot();
            var gravityScale = t.GetComponent<GravityScale>();
            // The launch velocity follows a 60-degree arc from the spawn point to the landing
            // point, using gravity scaled by the bullet's GravityScale.
            en.Velocity = Utils.GetParabolaVelocityAngleFix(en.transform.position, pos, 60f, Physics.gravity.y * gravityScale.gravityScale);
        }

        private void ShotBatsu(float radius)
        {
            // Each of the four arms gets bulletNum / 4 bullets spaced evenly out to radius. For
            // example, 12 bullets and radius 3 place them at 1, 2 and 3. With fewer than 4
            // bullets, no arm gets any.
            var diff = radius / (bulletNum / 4);
            for (int i = 0; i < xDirs.Length; i++)
            {
                for (int j = 0; j < bulletNum / 4; j++)
                {
                    var pos = transform.GetXZPosition() + xDirs[i] * diff * (j + 1);
                    SpawnBullet(pos);
                }
            }
        }
        private void ShotTriangle(float radius)
        {
            // The corner array is created once and rewritten on each call.
            if (triangles == null)
            {
                triangles = new Vector3[3];
            }
            // The corners sit at radius toward +Z, toward (+X, -Z) and toward (-X, -Z).
            triangles[0] = transform.GetXZPosition() + Vector3.forward * radius;
            triangles[1] = transform.GetXZPosition() + xDirs[1] * radius;
            triangles[2] = transform.GetXZPosition() + xDirs[3] * radius;

            for (int i = 0; i < triangles.Length; i++)
            {
                var nextIndex = (i + 1) % triangles.Length;
                var lineDiff = Vector3.Distance(triangles[i], triangles[nextIndex]) / (bulletNum / 3);
                var shotDirection = (triangles[nextIndex] - triangles[i]).normalized;
                // Each edge gets bulletNum / 3 bullets starting at its own corner. For example, 9
                // bullets put three per edge at 0, 1/3 and 2/3 of its length, and the next edge
                // covers the following corner.
                for (int j = 0; j < bulletNum / 3; j++)
                {
                    var pos = triangles[i] + shotDirection * lineDiff * j;
                    SpawnBullet(pos);
                }
            }
        }

        protected override int CalcDamage(HitInfo hitInfo)
        {
            // Enemy attacks deal 0 with no sound or effect.
            if (IsEnemyAttack(hitInfo))
            {
                return 0;
            }

            var damage = base.CalcDamage(hitInfo);
            // Without BarrierPenetrate the barrier takes the hit: damage becomes 0 and the barrier
            // sound plays. For sources other than damage areas, a hit effect also spawns 0.2 from
            // the hit point toward the center.
            if (!HasDamageSourceFlag(DamageSourceFlags.BarrierPenetrate))
            {
                damage = 0;
                SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(barrierClip, 1f, 1f);

                // ダメージエリアは演出を出さない
                if (!(hitInfo.source is DamageArea))
                {
                    var pos = hitInfo.pos;
                    var dir = (center.position - pos).normalized;
                    Pool.Effects.Spawn(hitEffectPrefab, pos + dir * 0.2f, Quaternion.identity);
                }
            }
            return damage;
        }

        private bool IsEnemyAttack(HitInfo hitInfo)
        {
            // A null hitInfo or source counts as an enemy attack, so CalcDamage returns 0 before
            // using either.
            return hitInfo == null || hitInfo.source == null || hitInfo.source.gameObject.layer == LayerMasks.enemyAttackLayer || hitInfo.source.gameObject.layer == LayerMasks.playerEnemyAttackLayer
            || hitInfo.HasDamageFlag(DamageSourceFlags.EnemyAttack) || hitInfo.source is EnemyProjectile;
        }

        public void Bump()
        {
            skAnim.AnimationState.SetAnimation(4, "Bump", false);
        }

        protected override void OnDamage(HitInfo hitInfo, int damage)
        {
            base.OnDamage(hitInfo, damage);

            // A hit to the right (larger x) plays Damage_R, and any other hit plays Damage_L. Both
            // use track 3, layered over the other tracks.
            var anim = transform.position.x < hitInfo.pos.x ? "Damage_R" : "Damage_L";
            skAnim.AnimationState.SetAnimation(3, anim, false);
        }

        private void Dead_Enter()
        {
            holeLight.SetActive(false);
            skAnim.AnimationState.SetAnimation(0, "Dead", false);
            Controller.ImpactFalloff = deadImpactFallOff;
            var dir = GetDamageDir();
            Controller.Impact(dir, deadForce);
            // The skeleton's facing follows the damage direction: negative x gives ScaleX 1, and
            // any other value gives -1.
            skAnim.skeleton.ScaleX = (dir.x < 0) ? 1 : -1;
            skAnim.AnimationState.SetEmptyAnimation(1, 0);
            skAnim.AnimationState.SetEmptyAnimation(2, 0);
            skAnim.AnimationState.SetEmptyAnimation(3, 0);
            skAnim.AnimationState.SetEmptyAnimation(4, 0);
            // The dead body stops acting as a NavMesh obstacle.
            GetComponent<NavMeshObstacle>().enabled = false;
        }

        public override bool IsIgnoreAim()
        {
            // Returns false only when the equipped gun is PulseGun or PileBunker; every other gun
            // gives true.
            if (PlayerStatus.Current.EquipedGunId == GunIds.PulseGun || PlayerStatus.Current.EquipedGunId == GunIds.PileBunker)
            {
                return false;
            }
            return true;
        }
    }
}
