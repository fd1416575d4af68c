/*
 * On each spawn, shows the strong visual child in bullet-velocity-up mode and the normal one
 * otherwise, and makes this choice before base.OnSpawned runs.
 */
using PathologicalGames;
using UnityEngine;

namespace Alvimex
{
    public class BlastGunArea : DamageArea
    {
        [HeaderAttribute("Blastgun")]
        [SerializeField] private GameObject normal = default;
        [SerializeField] private GameObject strong = default;

        protected override void OnSpawned(SpawnPool pool)
        {
            if (SkillImpl.IsBulletVelocityUpMode())
            {
                normal.SetActive(false);
                strong.SetActive(true);
            }
            else
            {
                normal.SetActive(true);
                strong.SetActive(false);
            }

            base.OnSpawned(pool);
        }
    }
}
