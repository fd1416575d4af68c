/*
 * On each spawn, sets the wave's uniform scale to scaleUpMulti (1.5 by default) in
 * bullet-velocity-up mode and to 1 otherwise, before base.OnSpawned runs.
 */
using UnityEngine;
using PathologicalGames;

namespace Alvimex
{
    public class ShockWave : DamageArea
    {
        [HeaderAttribute("ShowckWave")]
        [SerializeField] private float scaleUpMulti = 1.5f;

        protected override void OnSpawned(SpawnPool pool)
        {
            if (SkillImpl.IsBulletVelocityUpMode())
            {
                transform.localScale = new Vector3(scaleUpMulti, scaleUpMulti, scaleUpMulti);
            }
            else
            {
                transform.localScale = Vector3.one;
            }

            base.OnSpawned(pool);
        }
    }
}
