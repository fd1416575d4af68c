/*
 * Fires the base fan pattern, speeding up every other bullet by speedMulti through SetBulletHook,
 * and plays the flash at shotPoint's ground position. ShowRegion spawns a pooled marker, and Shot
 * and CancelShooting remove it.
 */
using System.Collections;
using UnityEngine;

using Random = UnityEngine.Random;

namespace Alvimex
{
    public class EnemyTailStampTrigger : EnemyMultiGunTrigger
    {
        public float speedMulti;

        public Transform regionPrefab;

        int count;

        Transform region;

        public void ShowRegion()
        {
            region = Pool.Effects.Spawn(regionPrefab, shotPoint.GetXZPosition(), Quaternion.identity);
            region.localScale = Vector3.one;
        }

        protected override void SetBulletHook(EnemyProjectile p, int index)
        {
            // count persists across shots, so the alternation continues from where the last fan
            // stopped.
            if (count % 2 == 0) p.bulletSpeed *= speedMulti;
            count++;
        }

        protected override IEnumerator Shot()
        {
            HideRegion();
            // This method has no yield, so HideRegion runs as soon as Shot is called, before the
            // base enumerator starts.
            return base.Shot();
        }

        protected override void PlayMuzzleFlash()
        {
            shotEffect.Play(shotPoint.GetXZPosition(), Vector3.forward, 1);
        }

        public override void CancelShooting()
        {
            base.CancelShooting();
            HideRegion();
        }


        void HideRegion()
        {
            if (region != null && region.gameObject.activeSelf)
            {
                Pool.Effects.Despawn(region);
                region = null;
            }
        }
    }
}
