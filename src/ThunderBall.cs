/*
 * Projectile that bursts into maxSplitCount edge reflectors when it despawns. The reflectors are
 * spread evenly around Y, starting from a random angle, at height 0.5.
 */
using UnityEngine;
using DG.Tweening;

namespace Alvimex
{
    public class ThunderBall : EnemyProjectile
    {
        public int maxSplitCount;
        [SerializeField] Transform edgeReflectorPrefab;
        [SerializeField] AudioClip spawnClip;
        public override void Despawn()
        {
            SpawnThunder();
            base.Despawn();
        }
        void SpawnThunder()
        {
            SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(spawnClip);
            // Float division, so 3 splits are 120 degrees apart; Random.Range(0, 360) gives a
            // whole start angle from 0 to 359.
            var angle = 360f / maxSplitCount;
            var pos = transform.position;
            pos.y = 0.5f;
            var initAngle = Random.Range(0, 360);
            for (int i = 0; i < maxSplitCount; i++)
            {
                var reflector = Pool.EnemyAttacks.Spawn(edgeReflectorPrefab, pos, Quaternion.identity);
                reflector.SetEulerAnglesY(angle * i + initAngle);
                reflector.GetComponent<EdgeReflector>().Shot();
            }
        }
    }
}
