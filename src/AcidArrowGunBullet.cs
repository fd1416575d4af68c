/*
 * Fires an arrow whose local z scale grows from 0.1 to 1 over maxScaleTime, and which attaches a
 * pooled acid object to each living enemy it strikes before the normal gun-bullet hit handling
 * runs.
 */
using UnityEngine;

namespace Alvimex
{
    public class AcidArrowGunBullet : PlayerGunBullet
    {
        [SerializeField] private Transform acidPrefab = default;
        [SerializeField] private float maxScaleTime = default;

        public override void Shot(Vector3 rayOffset)
        {
            base.Shot(rayOffset);

            transform.localScale = new Vector3(1, 1, 0.1f);
        }

        protected override void Update()
        {
            base.Update();

            transform.localScale = new Vector3(1, 1, Mathf.Lerp(0.1f, 1, existTime / maxScaleTime));
        }

        protected override HitPenetrateType HitHook(RaycastHit hit, HitPenetrateType type)
        {
            if (hitInfo?.hitter?.targetBase is Enemy enemy)
            {
                if (!enemy.IsDead())
                {
                    // A zero hit point gives no usable contact position, so the acid is placed at
                    // the enemy's center instead.
                    var pos = hit.point == Vector3.zero ? enemy.center.position : hit.point;
                    var t = Pool.PlayerAttacks.Spawn(acidPrefab, pos, Quaternion.identity);
                    enemy.AddAcid(t);
                }
            }

            return base.HitHook(hit, type);
        }
    }
}
