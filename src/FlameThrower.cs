/*
 * A flame damage area that picks a normal or strong visual and collider on spawn. While collisions
 * are on, it stretches that collider's local z scale from 0 to 1 over colOnDuration, holds through
 * offWait if one is set, and then turns collisions off.
 */
using PathologicalGames;
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class FlameThrower : DamageArea
    {
        [HeaderAttribute("FlameThrower")]
        [SerializeField] private GameObject normal = default;
        [SerializeField] private GameObject strong = default;
        [SerializeField] private Transform normalCol = default;
        [SerializeField] private Transform strongCol = default;
        private Transform col;

        protected override void OnSpawned(SpawnPool pool)
        {
            if (SkillImpl.IsBulletVelocityUpMode())
            {
                normal.SetActive(false);
                strong.SetActive(true);
                col = strongCol;
            }
            else
            {
                normal.SetActive(true);
                strong.SetActive(false);
                col = normalCol;
            }

            base.OnSpawned(pool);
        }

        protected override IEnumerator PlayDamageField()
        {
            float tmpTime = 0;

            rigidbody3d.detectCollisions = true;
            while (tmpTime <= colOnDuration)
            {
                tmpTime += Time.deltaTime;
                // Lerp clamps its factor, so the last pass still ends at 1 even when tmpTime has
                // passed colOnDuration; halfway through, the scale is 0.5.
                col.transform.SetLocalScaleZ(Mathf.Lerp(0, 1, tmpTime / colOnDuration));
                yield return null;

                // Holds the growth while the time scale is zero, so the flame resumes where it
                // stopped.
                while (TimeManager.Inst.IsTimeScale0())
                {
                    yield return null;
                }
            }

            if (offWait != null)
            {
                yield return offWait;
            }

            rigidbody3d.detectCollisions = false;
        }
    }
}
